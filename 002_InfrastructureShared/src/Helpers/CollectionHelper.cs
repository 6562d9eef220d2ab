using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Infrastructure.Shared.Helpers
{
    public static class CollectionHelper
    {
        /// <summary>
        /// One column per public property of T, in declaration order, and one row per item.
        /// Nullable columns take the underlying type, and null values are stored as DBNull.
        /// </summary>
        public static DataTable ConvertToDataTable<T>(IEnumerable<T> items)
        {
            var properties = TypeDescriptor.GetProperties(typeof(T));
            var table = CreateTable(properties);
            foreach (var item in items)
            {
                AddRow(table, properties, item);
            }

            return table;
        }

        /// <summary>
        /// The same layout as ConvertToDataTable, holding the single given object as its only row.
        /// </summary>
        public static DataTable ConvertObjectToDataTable<T>(T item)
        {
            var properties = TypeDescriptor.GetProperties(typeof(T));
            var table = CreateTable(properties);
            AddRow(table, properties, item);
            return table;
        }

        private static DataTable CreateTable(PropertyDescriptorCollection properties)
        {
            var table = new DataTable();
            foreach (PropertyDescriptor property in properties)
            {
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }

            return table;
        }

        private static void AddRow<T>(DataTable table, PropertyDescriptorCollection properties, T item)
        {
            var row = table.NewRow();
            foreach (PropertyDescriptor property in properties)
            {
                row[property.Name] = property.GetValue(item) ?? DBNull.Value;
            }

            table.Rows.Add(row);
        }
    }
}

using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Infrastructure.Shared.Helpers
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The Description of the member's [Display] attribute, or the member name when it has
        /// none.
        /// </summary>
        public static string GetDisplayDescription(this Enum value)
        {
            DisplayAttribute display = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>();
            return display?.GetDescription() ?? value.ToString();
        }
    }
}

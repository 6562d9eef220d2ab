// Replacement for the outside web services (FENROTOR TIN portal, UTIN validation, TaxSmart
// high-net-worth list): start it with the records file to answer from.
//   dotnet run --project stubs/OutsideServices -- --Records records.sample.json --urls http://127.0.0.1:5090
namespace OutsideServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            StubServer.Build(args).Run();
        }
    }
}

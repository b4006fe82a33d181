// Stand-in for Microsoft SQL Server with a Subiekt nexo company database: serves until stopped.
// dotnet run --project stubs/SerwerNexoSql -- <port> <user> <password>
using System;
using System.Threading;

namespace SerwerNexoSql
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Użycie: SerwerNexoSql <port> <użytkownik> <hasło>");
                Environment.Exit(2);
            }
            using (SerwerTds serwer = new SerwerTds(int.Parse(args[0]), args[1], args[2]))
            {
                serwer.Start();
                Console.WriteLine("Serwer SQL (zastępczy) nasłuchuje na 127.0.0.1," + serwer.Port + "; bazy: " + string.Join(", ", serwer.Bazy.Nazwy));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

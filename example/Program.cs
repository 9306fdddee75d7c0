// Stands in for the native host program, which is not on these machines: it takes the IProvider
// through Exports.GetClass, as the host does through the DLL's export table, and decrypts args[1] with secret key args[0].
using System;

namespace PelteRen
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Exports.GetClass(out IProvider provider);
            Console.WriteLine(provider.DecryptAES256(args[0], args[1]));
        }
    }
}

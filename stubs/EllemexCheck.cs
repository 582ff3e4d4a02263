// Stand-in für EllemexCheck des Herstellers: meldet nur seinen Start und sein Arbeitsverzeichnis.
using System;
using System.IO;

namespace EllemexCheck
{
    class Program
    {
        static void Main()
        {
            Console.WriteLine("EllemexCheck gestartet in " + Directory.GetCurrentDirectory());
        }
    }
}

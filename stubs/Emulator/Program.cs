// The emulator: stands in for the phone. Starts the app as the phone does, then reads one command a line.
using System;
using System.Linq;
using System.Reflection;
using WindowsPhone;

namespace Emulator
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = args.Select((arg, i) => i > 0 && args[i - 1] == "--setting" ? arg : null).Where(s => s != null);
            Engine.Start(Assembly.Load("Labyrinth"), settings.ToList());
            Console.WriteLine(Engine.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && Engine.Execute(line))
            {
            }
        }
    }
}

// The console phone: starts the app, then takes one touch a line from standard input.
using System;

namespace WindowsPhone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var phone = new Phone(Console.Out);
            phone.ReadAnswer = Console.ReadLine;
            phone.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line);
                    phone.Touch(line);
                }
            }
        }
    }
}

// Stands in for the phone in someone's hand: the screen goes to standard output and each line of
// standard input is a touch (see PhoneHost). Usage: Phone [link]; lines starting with # are skipped.
using System;

namespace DrameMex.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = new PhoneHost();
            Console.Write(phone.Start(args.Length > 0 ? args[0] : null));
            string line;
            while (phone.Running && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Console.Write(phone.Run(line));
                Console.Out.Flush();
            }
            phone.Stop();
            return 0;
        }
    }
}

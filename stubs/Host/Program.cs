// Stand-in for the phone platform's start: it would call LoadApplication(new App()).
using System;
using Acquisition;

namespace Host
{
    public static class Program
    {
        public static int Main()
        {
            Platform.Init();
            var app = new App();
            app.SendStart();
            foreach (var line in Platform.Describe(app.MainPage))
                Console.WriteLine(line);
            return 0;
        }
    }
}

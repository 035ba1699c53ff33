// Stand-in for Acr.UserDialogs (the phone's dialogs). The default writes each message to the
// console and reads a confirmation from standard input: "y" is yes, anything else or no input is no.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Clear, Gradient, None }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        void Toast(string message);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleDialogs();
    }

    class ConsoleDialogs : IUserDialogs
    {
        public void Alert(string message, string title = null, string okText = null) =>
            Console.WriteLine("Alert: " + (title == null ? "" : title + ": ") + message);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            Console.WriteLine("Confirm: " + message + " (y/n)");
            var answer = Console.In.ReadLine();
            return Task.FromResult(answer != null && answer.Trim().Equals("y", StringComparison.OrdinalIgnoreCase));
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) => Console.WriteLine("Loading: " + title);

        public void HideLoading() { }

        public void Toast(string message) => Console.WriteLine("Toast: " + message);
    }
}

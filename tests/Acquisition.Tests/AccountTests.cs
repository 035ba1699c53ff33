/*
 * Checks that My account shows the signed-in account's name, email and file name, and that after
 * signing out and signing in again through the web page with tok-c it shows the other account.
 */
using Acquisition.Views;
using Xunit;

namespace Acquisition.Tests
{
    public class AccountTests : AppTest
    {
        [Fact]
        public void MyAccountShowsTheSignedInAccount()
        {
            Start("tok-a");
            Menu.MyAccountCommand.Execute(null);
            Assert.Contains("Ann Lee\n" + Resources.Resources.Email + "\nann@test.org\n" + Resources.Resources.Dossier + "\nAlpha", Text(Shown<MyAccountPage>()));

            // ConfirmAsync returns Answer, so a confirmation asked during sign-out is accepted.
            Dialogs.Answer = true;
            Menu.SignOutCommand.Execute(null);
            Navigate(App.MainPage, "https://api.test/m#t=tok-c/1");
            Menu.MyAccountCommand.Execute(null);
            Assert.Contains("Carl Roy\n" + Resources.Resources.Email + "\ncarl@test.org\n" + Resources.Resources.Dossier + "\nGamma", Text(Shown<MyAccountPage>()));
        }
    }
}

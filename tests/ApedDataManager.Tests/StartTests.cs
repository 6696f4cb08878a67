using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BelneLia.APED.Controls;
using Xunit;

namespace ApedDataManager.Tests
{
    /// <summary>
    /// Job 1: the console creates the snap-in; the licence checkout dialog; the licence server
    /// refuses; the snap-in closes without a database tree. These keep iSkip 0.
    /// </summary>
    public class StartTests
    {
        private static Dialogs Start(Session session, string button)
        {
            // A "don't show again" stored earlier would skip the dialog.
            session.Setting("ShowLicenseCheckoutMessage", null);
            using (Dialogs dialogs = new Dialogs(form => form is ApedSLMCheckout && Dialogs.Click(form, button)))
            {
                session.Start();
                return dialogs;
            }
        }

        [Fact]
        public void CheckoutWithOkIsRefusedWithBothMessagesAndNoDatabaseTree()
        {
            using (Session session = new Session(false))
            {
                Dialogs dialogs = Start(session, "btnOK");

                Assert.Equal(new[] { "ApedSLMCheckout" }, dialogs.Forms);
                Assert.Equal(2, dialogs.Messages.Count);
                Assert.StartsWith("SLM License server is not available", dialogs.Messages[0]);
                Assert.Contains("product license is available to launch Database Manager", dialogs.Messages[1]);
                Assert.Null(session.Snapin.RootNode);
            }
        }

        [Fact]
        public void CheckoutCancelledClosesWithoutLicenceMessage()
        {
            using (Session session = new Session(false))
            {
                // Another console window: a process named "mmc", which closing this one leaves running.
                string console = Path.Combine(session.Folder, "mmc");
                File.Copy("/bin/sleep", console);
                using (Process other = Process.Start(console, "60"))
                {
                    Dialogs dialogs = Start(session, "btnCancel");

                    Assert.Equal(new[] { "ApedSLMCheckout" }, dialogs.Forms);
                    Assert.Empty(dialogs.Messages);
                    Assert.Null(session.Snapin.RootNode);
                    Assert.False(other.HasExited);
                    other.Kill();
                }
            }
        }
    }
}

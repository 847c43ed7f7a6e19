/*
 * Checks that a close request sent from a worker thread before the wait dialog is shown still lets
 * ShowDialog return and the worker finish.
 */
using System;
using System.Threading;
using Xunit;

namespace BelsaNor.Tests
{
    public class WaitFormTests
    {
        [Fact]
        public void AWorkerThatEndsBeforeTheDialogIsShownStillClosesIt()
        {
            Ui.Run(() =>
            {
                WaitForm progressDialog = new WaitForm(8);
                Thread worker = new Thread(() => progressDialog.Invoke(new Action(() => progressDialog.Close())));
                worker.Start();
                // The pause lets the worker send its close request before ShowDialog starts.
                Thread.Sleep(200);
                progressDialog.ShowDialog();
                // Join returns false after five seconds if the worker is still blocked.
                Assert.True(worker.Join(TimeSpan.FromSeconds(5)));
            });
        }
    }
}

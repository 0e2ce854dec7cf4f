/*
 * Opens one window for a new user and checks its start state: Client mode is selected, the server
 * group is disabled, the lists have their columns and registration is offered. It also checks that
 * the trial has begun and the settings file exists, then exits through the menu and waits for the
 * window to be disposed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GATTTerm.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewUserGetsTheTrialThenTheClientModeWindowAndExitClosesIt()
        {
            UI.NewUser();
            GATTTerm w = UI.Open();
            UI.Run(() =>
            {
                Assert.True(w.Visible);
                Assert.True(w.IsClient);
                ComboBox mode = UI.Get<ComboBox>(w, "selBLEMode");
                // Client is index 0 and Server index 1, the order that GattTests.StartServer
                // depends on.
                Assert.Equal(2, mode.Items.Count);
                Assert.Equal("Client", mode.Items[0]);
                Assert.Equal("Server", mode.Items[1]);
                Assert.True(UI.Get<GroupBox>(w, "groupClient").Enabled);
                Assert.False(UI.Get<GroupBox>(w, "groupServer").Enabled);
                Assert.Equal(3, UI.Get<ListView>(w, "listDevice").Columns.Count);
                Assert.Equal(4, UI.Get<ListView>(w, "listCharacteristics").Columns.Count);
                // No licence: registration stays offered.
                Assert.True(UI.Get<ToolStripMenuItem>(w, "menuUserRegist").Enabled);
                // The standard service names are already loaded when the window opens.
                Assert.Equal("Battery service", GATTTerm.GetService(new Guid("0000180f-0000-1000-8000-00805f9b34fb")).Name);
            });
            // The trial starts at the first start and is kept.
            Assert.True(File.Exists(Path.Combine(UI.Folder, "GATTTerm.ini")));
            Assert.True(GATTTerm.AppConfig.IsTrial());
            Assert.False(GATTTerm.AppConfig.IsLicence());

            UI.Run(() => UI.Get<ToolStripMenuItem>(w, "menuAppExit").PerformClick());
            // IsDisposed becoming true shows that the exit item closed the form rather than only
            // hiding it.
            UI.WaitFor(() => w.IsDisposed, "the window to close");
        }
    }
}

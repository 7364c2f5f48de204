/*
 * Opens the options dialog through the director on one long-lived STA thread and polls it with a
 * WinForms timer until a per-test ready condition holds. It then works the controls by name, as a
 * user would, and checks the settings that come back. The tests cover logging in with saved
 * settings, a wrong key, switching groups, and a first use where the address is typed twice. The
 * test thread blocks until EditOptions returns, so a dialog that never gets ready is closed after
 * 20 s instead of hanging the run.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MemoQ.MTInterfaces;
using Xunit;

namespace DraviRio.Tests
{
    public class OptionsDialogTests
    {
        /// <summary>
        /// Mono hands every form's async continuations to the first thread that showed one, so all
        /// dialogs run on this one thread.
        /// </summary>
        private static readonly BlockingCollection<Action> dialogThread = StartDialogThread();

        /// <summary>
        /// The consuming loop runs each queued action in turn on this one thread. WinForms dialogs
        /// need the STA apartment, and a background thread lets the test process exit while the
        /// loop still waits.
        /// </summary>
        private static BlockingCollection<Action> StartDialogThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>
        /// Opens the dialog through the director, as the host does. Once ready(form) holds,
        /// act(form) runs on the dialog's thread and closes it; after 20 s the dialog is cancelled
        /// instead.
        /// </summary>
        private static PluginSettings EditOptions(HostEnvironment environment, TortaliaMTOptions options, Func<Form, bool> ready, Action<Form> act)
        {
            // These locals are written on the dialog thread and read here only after closed is set
            // and WaitOne returns, so the waiting orders the writes before the reads.
            PluginSettings result = null;
            Exception error = null;
            bool wasReady = false;
            using (ManualResetEvent closed = new ManualResetEvent(false))
            {
                dialogThread.Add(() =>
                {
                    // The timer is created on the dialog thread, so its Tick handler runs there
                    // while EditOptions below keeps the dialog open.
                    DateTime deadline = DateTime.Now.AddSeconds(20);
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (sender, e) =>
                    {
                        Form form = Application.OpenForms.OfType<TortaliaMTOptionsForm>().FirstOrDefault();
                        // On every 100 ms tick, no form yet, or a form that is not ready before
                        // the deadline, means waiting for the next tick. ready is never called
                        // while the form is null. wasReady is set by the assignment inside the
                        // condition, so a form still not ready at the deadline is closed, and the
                        // test then fails on wasReady.
                        if (form == null || !(wasReady = ready(form)) && DateTime.Now < deadline)
                            return;
                        timer.Stop();
                        if (wasReady)
                            act(form);
                        else
                            form.Close();
                    };
                    timer.Start();
                    try
                    {
                        result = new DraviRioDirector { Environment = environment }.EditOptions(null, options.GetSerializedSettings());
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    timer.Dispose();
                    closed.Set();
                });
                closed.WaitOne();
            }
            // An exception from EditOptions was raised on the dialog thread, so it is carried back
            // and asserted here on the test thread.
            Assert.Null(error);
            Assert.True(wasReady, "the dialog never got ready");
            return result;
        }

        private static T Get<T>(Form form, string name) where T : Control
        {
            // The string indexer searches only the form's own Controls collection. A name it lacks
            // gives null, which the cast lets through, so the caller fails only when it uses the
            // control.
            return (T)form.Controls[name];
        }

        /// <summary>
        /// Types the address and clicks "Check login", as the user does.
        /// </summary>
        private static void CheckLogin(Form form, string address)
        {
            LinkLabel link = Get<LinkLabel>(form, "lnkRetrieveLangs");
            Get<TextBox>(form, "tbBaseURL").Text = address;
            // LinkLabel has no public way to raise LinkClicked, so its protected OnLinkClicked is
            // invoked by reflection with the first link, which runs the same handler as a real
            // click.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        private static string[] Engines(Form form)
        {
            // The names are sorted ordinally so that the expected arrays don't depend on the order
            // the dialog adds items; '-' sorts before capital letters, so the two "---" choices
            // come first.
            return Get<ComboBox>(form, "cbEngine").Items.Cast<TortaliaEngine>().Select(x => x.DisplayName).OrderBy(x => x, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void SavedSettingsLogInListGroupsAndEnginesAndOkSavesThem()
        {
            using (Service service = new Service())
            {
                HostEnvironment environment = new HostEnvironment();
                string[] groups = null, engines = null;

                // Ready means OK is enabled and the engine list is filled, which shows that the
                // saved login was checked and the lists were loaded.
                PluginSettings saved = EditOptions(environment, service.Options(1, 21), form => Get<Button>(form, "btnOK").Enabled && Get<ComboBox>(form, "cbEngine").Items.Count > 0, form =>
                {
                    groups = Get<ComboBox>(form, "cbGroup").Items.Cast<object>().Select(x => Get<ComboBox>(form, "cbGroup").GetItemText(x)).ToArray();
                    engines = Engines(form);
                    Get<Button>(form, "btnOK").PerformClick();
                });

                Assert.Equal(new[] { "Legal", "Marketing" }, groups);
                Assert.Equal(new[] { "--- Engine with matching language pair ---", "--- Stock engine if available ---", "Campaigns (en > fr)" }, engines);
                TortaliaMTOptions options = new TortaliaMTOptions(saved);
                Assert.Equal(service.BaseURL, options.GeneralSettings.BaseURL);
                Assert.Equal("demo-key", options.SecureSettings.ApiKey);
                Assert.Equal(1, options.GeneralSettings.GroupID);
                Assert.Equal(21, options.GeneralSettings.TortaliaEngine.EngineID);
                Assert.Equal("fr", options.GeneralSettings.TortaliaEngine.TargetLanguage);
                // OK is expected to notify the host exactly once; the wrong-key test expects no
                // notification after Cancel.
                Assert.Equal(1, environment.AvailabilityChanges);
            }
        }

        [Fact]
        public void WrongKeyLogsTheCommunicationErrorAndKeepsTheListsDisabled()
        {
            using (Service service = new Service())
            {
                HostEnvironment environment = new HostEnvironment();
                bool[] enabled = null;

                // With a wrong key the controls never become enabled, so readiness is read from
                // the log instead, and polling waits until the failed login has been logged.
                PluginSettings kept = EditOptions(environment, service.Options(1, 21, "en", "fr", "wrong"), form => service.Log.Contains("There was an error during the communication with the service."), form =>
                {
                    enabled = new[] { Get<ComboBox>(form, "cbGroup").Enabled, Get<ComboBox>(form, "cbEngine").Enabled, Get<Button>(form, "btnOK").Enabled };
                    Get<Button>(form, "btnCancel").PerformClick();
                });

                Assert.Equal(new[] { false, false, false }, enabled);
                // Cancel is expected to hand back the settings as they were, wrong key included.
                Assert.Equal("wrong", new TortaliaMTOptions(kept).SecureSettings.ApiKey);
                Assert.Equal(0, environment.AvailabilityChanges);
            }
        }

        [Fact]
        public void ChoosingAnotherGroupRefillsTheEngines()
        {
            using (Service service = new Service())
            {
                string[] engines = null;

                PluginSettings saved = EditOptions(new HostEnvironment(), service.Options(1, 21), form => Get<ComboBox>(form, "cbEngine").Items.Count > 0, form =>
                {
                    // Setting SelectedValue to 2 must refill the engine list at once, because
                    // Engines reads it right after.
                    Get<ComboBox>(form, "cbGroup").SelectedValue = 2;
                    engines = Engines(form);
                    Get<ComboBox>(form, "cbEngine").SelectedValue = 12;
                    Get<Button>(form, "btnOK").PerformClick();
                });

                Assert.Equal(new[] { "--- Engine with matching language pair ---", "--- Stock engine if available ---", "Contracts (en > de)", "Contracts US (en-us > de-de)", "Draft (en > fr)" }, engines);
                TortaliaMTOptions options = new TortaliaMTOptions(saved);
                Assert.Equal(2, options.GeneralSettings.GroupID);
                Assert.Equal(12, options.GeneralSettings.TortaliaEngine.EngineID);
            }
        }
   
        [Fact]
        public void FirstUseLogsInWithATypedAddressAfterOneWithNoScheme()
        {
            using (Service service = new Service())
            {
                // Group and engine -1 with an empty address give the dialog nothing saved to log
                // in with.
                TortaliaMTOptions firstUse = service.Options(-1, -1);
                firstUse.GeneralSettings.BaseURL = "";
                int step = 0;

                PluginSettings saved = EditOptions(new HostEnvironment(), firstUse, form =>
                {
                    if (step == 0)
                        CheckLogin(form, service.BaseURL.Substring("http://".Length));
                    else if (step == 1 && Get<TextBox>(form, "tbBaseURL").Enabled && Get<LinkLabel>(form, "lnkRetrieveLangs").Enabled)
                        CheckLogin(form, service.BaseURL + "/");
                    else
                        return step == 2 && Get<Button>(form, "btnOK").Enabled;
                    step++;
                    return false;
                }, form => Get<Button>(form, "btnOK").PerformClick());

                Assert.Contains("Error while checking login credentials", service.Log);
                TortaliaMTOptions options = new TortaliaMTOptions(saved);
                // The trailing "/" typed in step 1 is expected to be dropped when saved, and group
                // 2 is expected to be chosen even though the test never picks a group.
                Assert.Equal(service.BaseURL, options.GeneralSettings.BaseURL);
                Assert.Equal(2, options.GeneralSettings.GroupID);
            }
        }
    }
}

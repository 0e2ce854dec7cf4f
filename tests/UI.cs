using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GATTTerm.Tests
{
    /// <summary>
    /// Runs the program's windows on one UI thread with a message loop, as Application.Run does,
    /// and answers their modal dialogs as a user would: the licence dialog always with "Later".
    /// The working folder (GATTTerm.ini) and the air of the Bluetooth stand-in are the test's own.
    /// </summary>
    static class UI
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "gattterm-test-" + Process.GetCurrentProcess().Id);
        static Control pump;
        static readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> answers = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();

        static UI()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            Environment.SetEnvironmentVariable("GATTTERM_AIR", Path.Combine(Folder, "air"));
            // The UI thread must not touch this class's fields before this constructor ends.
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => Answer();
                timer.Start();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            pump = control;
        }

        /// <summary>Starts from no settings file and no copy of it: the first start of a new user.</summary>
        public static void NewUser()
        {
            File.Delete(Path.Combine(Folder, "GATTTerm.ini"));
            File.Delete(Application.LocalUserAppDataPath + "\\GATTTerm.ini");
        }

        /// <summary>
        /// The newest open form, the one a user can work in, gets the first answer queued for
        /// it. The answer is used up and posted rather than run inside the timer's tick: Mono
        /// ticks no timer again before the tick returns, and a dialog that the answer opens
        /// needs answering too.
        /// </summary>
        static void Answer()
        {
            Form f = null;
            foreach (Form open in Application.OpenForms)
            {
                if (open.Visible)
                {
                    f = open;
                }
            }
            if (f == null)
            {
                return;
            }
            int i = answers.FindIndex(a => a.Key(f));
            if (i >= 0)
            {
                Action<Form> act = answers[i].Value;
                answers.RemoveAt(i);
                pump.BeginInvoke(new Action(() => act(f)));
            }
            else if (f is ExpirationDialog)
            {
                pump.BeginInvoke(new Action(() =>
                {
                    if (f.Visible)
                    {
                        Click(f, "laterButton");
                    }
                }));
            }
        }

        /// <summary>The next dialog of type T that opens is handled by act (on the UI thread).</summary>
        public static void OnDialog<T>(Action<T> act) where T : Form
        {
            OnDialog(f => f is T, f => act((T)f));
        }

        public static void OnDialog(Func<Form, bool> match, Action<Form> act)
        {
            Run(() => answers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(match, act)));
        }

        /// <summary>The next message box is read into the list and closed.</summary>
        public static void OnMessage(List<string> texts)
        {
            OnDialog(f => f.GetType().Name.Contains("MessageBox"), f =>
            {
                texts.Add(f.Text);
                f.Close();
            });
        }

        public static void Run(Action act)
        {
            // Answers already run on the UI thread, where Mono's Invoke would wait for itself.
            if (pump.InvokeRequired)
            {
                pump.Invoke(act);
            }
            else
            {
                act();
            }
        }

        public static T Run<T>(Func<T> func)
        {
            return (T)pump.Invoke(func);
        }

        /// <summary>Opens the main window as the program's Main does; the licence check runs in its Load.</summary>
        public static GATTTerm Open()
        {
            return Run(() =>
            {
                GATTTerm w = new GATTTerm();
                w.Show();
                return w;
            });
        }

        public static void Close(Form f)
        {
            Run(() => f.Close());
        }

        public static void WaitFor(Func<bool> cond, string what, int ms = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!Run(cond))
            {
                Assert.True(sw.ElapsedMilliseconds < ms, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        /// <summary>Presses a button of a shown form (call on the UI thread).</summary>
        public static void Click(object form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AllaRia2;
using AllaRia2.Hardware;
using AllaRia2.Infrastructure;

namespace AllaRia.Tests
{
    /// <summary>
    /// Answers the modal windows the screens open, from a timer on the test's (UI) thread: Mono's message box
    /// gets Answer(its text) and its text is kept in Texts; any other form whose type name is in Forms gets that
    /// action once, posted when it is first seen shown and no message box is open (an exception in it closes that
    /// form and is rethrown by Check). After 30 s every open form is closed and Check fails.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        public Func<string, DialogResult> Answer = text => DialogResult.OK;
        public readonly Dictionary<string, Action<Form>> Forms = new Dictionary<string, Action<Form>>();
        readonly HashSet<Form> activated = new HashSet<Form>(), seen = new HashSet<Form>();
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        readonly DateTime deadline = DateTime.Now.AddSeconds(30);
        readonly SynchronizationContext context = SynchronizationContext.Current;
        bool timedOut;
        ExceptionDispatchInfo error;

        public Dialogs()
        {
            // The screens' thread, as in the program: WinForms' context instead of xunit's own.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            timer.Tick += (s, e) =>
            {
                List<Form> shown = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                if (timedOut = timedOut || DateTime.Now > deadline) shown.ForEach(f => f.Close());
                List<Form> boxes = shown.Where(f => f.GetType().Name == "MessageBoxForm").ToList();
                foreach (Form f in boxes.Count > 0 ? boxes : shown)
                {
                    if (activated.Add(f))
                    {
                        Activate(f);
                        continue; // answered on the next tick, once Mono has seen the window activated
                    }
                    if (!seen.Add(f)) continue;
                    Action<Form> act;
                    if (boxes.Count > 0)
                    {
                        string text = Get<string>(f, "msgbox_text");
                        Texts.Add(text);
                        f.DialogResult = Answer(text);
                    }
                    else if (Forms.TryGetValue(f.GetType().Name, out act))
                        f.BeginInvoke((Action)(() =>
                        {
                            try { act(f); }
                            catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); f.Close(); }
                        }));
                }
            };
            timer.Start();
        }

        [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11")] static extern int XChangeProperty(IntPtr display, IntPtr w, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int n);
        [DllImport("libX11")] static extern int XFlush(IntPtr display);
        static readonly IntPtr display = XOpenDisplay(IntPtr.Zero);

        /// <summary>
        /// Makes a newly shown window the active one as a window manager does (xvfb-run has none, and Mono
        /// activates a form, raising Activated and setting Form.ActiveForm, only on the root's _NET_ACTIVE_WINDOW).
        /// </summary>
        static void Activate(Form f)
        {
            object hwnd = Type.GetType("System.Windows.Forms.Hwnd, System.Windows.Forms").GetMethod("ObjectFromHandle").Invoke(null, new object[] { f.Handle });
            IntPtr window = (IntPtr)hwnd.GetType().GetProperty("WholeWindow").GetValue(hwnd);
            XChangeProperty(display, XDefaultRootWindow(display), XInternAtom(display, "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, ref window, 1);
            XFlush(display);
        }

        /// <summary>Rethrows an action's exception; fails when the windows had to be closed after the time-out.</summary>
        public void Check()
        {
            if (error != null) error.Throw();
            if (timedOut) throw new TimeoutException("a window stayed open");
        }

        /// <summary>A private field of a form or control (the designer's controls).</summary>
        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Clicks a form's menu item or button.</summary>
        public static void Click(object o, string item)
        {
            object c = Get<object>(o, item);
            if (c is MenuItem) ((MenuItem)c).PerformClick();
            else ((Button)c).PerformClick();
        }

        /// <summary>Presses keys on a control: its KeyPress handlers, then a text box takes what they leave.</summary>
        public static void Press(Control c, string text)
        {
            MethodInfo press = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (char ch in text)
            {
                var e = new KeyPressEventArgs(ch);
                press.Invoke(c, new object[] { e });
                if (!e.Handled && !char.IsControl(ch) && c is TextBox) c.Text += ch;
            }
        }

        public void Dispose()
        {
            timer.Dispose();
            SynchronizationContext.SetSynchronizationContext(context);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CyneVex.Tests
{
    /// <summary>
    /// Answers the message boxes the code under test shows: each one that opens is closed with the
    /// next button text given; the captions seen are recorded.
    /// </summary>
    internal sealed class ModalAnswer : System.IDisposable
    {
        private readonly Queue<string> answers;
        private readonly Timer timer = new Timer { Interval = 50 };
        public List<string> Captions { get; } = new List<string>();

        public ModalAnswer(params string[] buttons)
        {
            answers = new Queue<string>(buttons);
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.GetType().FullName.Contains("MessageBox") || answers.Count == 0) continue;
                    string answer = answers.Dequeue();
                    Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
                    // A box without that button is recorded as such and closed, so the test fails on its captions.
                    Captions.Add(button != null ? form.Text : "no " + answer + " in '" + form.Text + "'");
                    (button ?? form.Controls.OfType<Button>().First()).PerformClick();
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}

namespace CyneVex.Tests
{
    /// <summary>Reaches a form's private handlers and controls, as its events would.</summary>
    internal static class Drive
    {
        private const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;

        public static void Click(object target, string handler)
        {
            target.GetType().GetMethod(handler, Any).Invoke(target, new object[] { null, System.EventArgs.Empty });
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        /// <summary>
        /// Shows the form modally, as Form1 does, and runs the step once it is shown (a step that
        /// closes the form ends the dialog); an exception of the step is thrown afterwards.
        /// </summary>
        public static void Modal(Form form, System.Action step)
        {
            System.Exception error = null;
            form.Shown += (s, e) =>
            {
                try { step(); }
                catch (System.Exception ex) { error = ex; }
                if (form.Visible) form.Hide();
            };
            form.ShowDialog();
            if (error != null) throw new System.Exception("In the dialog: " + error.Message, error);
        }

        /// <summary>Selects rows as a click does; the list needs its window for that.</summary>
        public static void Select(ListView list, params int[] rows)
        {
            System.IntPtr handle = list.Handle;
            foreach (int row in rows)
                list.Items[row].Selected = true;
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Any).GetValue(target);
        }
    }
}

namespace CyneVex.Tests
{
    /// <summary>
    /// The suite, wizard and dialog tests share files beside the program and run modal windows:
    /// they run one at a time and apart from the other tests.
    /// </summary>
    [Xunit.CollectionDefinition("Suites", DisableParallelization = true)]
    public class SuitesCollection
    {
    }
}

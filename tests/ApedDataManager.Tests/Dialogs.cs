using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace ApedDataManager.Tests
{
    /// <summary>
    /// Answers the modal dialogs and message boxes that a job opens, as a user would: a WinForms
    /// timer finds each newly shown form in Application.OpenForms. A message box's text is kept in
    /// Messages and the box is answered with MessageAnswer; any other form is handed to the answer
    /// function, which fills it and clicks (returning true once it is done with the form).
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Timer myTimer = new Timer();
        private readonly List<Form> myAnswered = new List<Form>();
        private readonly Func<Form, bool> myAnswer;
        private int myTicks;

        public readonly List<string> Messages = new List<string>();
        public readonly List<string> Forms = new List<string>();
        public DialogResult MessageAnswer = DialogResult.OK;

        public Dialogs(Func<Form, bool> answer)
        {
            myAnswer = answer;
            myTimer.Interval = 200;
            myTimer.Tick += OnTick;
            myTimer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {
            List<Form> open = new List<Form>();
            foreach (Form form in Application.OpenForms)
                open.Add(form);

            // A dialog that nothing answers would hang the test: after a minute it is cancelled.
            if (++myTicks > 300)
            {
                foreach (Form form in open)
                {
                    if (form.Modal)
                    {
                        Messages.Add("unanswered: " + form.GetType().Name + " " + MessageText(form));
                        form.DialogResult = DialogResult.Cancel;
                    }
                }
                return;
            }

            foreach (Form form in open)
            {
                if (myAnswered.Contains(form) || !form.Visible)
                    continue;
                if (form.GetType().Name == "MessageBoxForm")
                {
                    myAnswered.Add(form);
                    Messages.Add(MessageText(form));
                    Form box = form;
                    DialogResult answer = MessageAnswer;
                    box.BeginInvoke((MethodInvoker)delegate
                    {
                        foreach (Control control in box.Controls)
                        {
                            if (control is Button && control.Text.Replace("&", "") == answer.ToString())
                            {
                                ((Button)control).PerformClick();
                                return;
                            }
                        }
                        box.DialogResult = answer;
                    });
                }
                else if (myAnswer != null && myAnswer(form))
                {
                    myAnswered.Add(form);
                    Forms.Add(form.GetType().Name);
                }
            }
        }

        /// <summary>
        /// The text of Mono's message box (a private field of MessageBoxForm), or a form's title.
        /// </summary>
        private static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field != null ? (string)field.GetValue(form) : form.Text;
        }

        public static Control Find(Control parent, string name)
        {
            Control[] found = parent.Controls.Find(name, true);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// Clicks a button of a form once the timer's tick has ended: a click that opens another
        /// modal box would otherwise stop further ticks. Returns true, for answer functions.
        /// </summary>
        public static bool Click(Form form, string buttonName)
        {
            Button button = (Button)Find(form, buttonName);
            form.BeginInvoke((MethodInvoker)delegate { button.PerformClick(); });
            return true;
        }

        /// <summary>
        /// Disposes the forms answered, as they are closed by now: Mono gives a dialog the active
        /// form as owner, and an owned form left to the finalizer fails at the end of the run.
        /// </summary>
        public void Dispose()
        {
            myTimer.Stop();
            myTimer.Dispose();
            foreach (Form form in myAnswered)
                form.Dispose();
        }
    }
}

/*
 * Runs the program through its entry point as a user would and checks the disclaimer flow.
 * Accepting leads to the main window with its three section headers and 22 entries, and declining
 * ends the program. Ticking the checkbox before accepting stops the disclaimer from showing on
 * later starts.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using NetworkOptimizer.Forms;
using Xunit;

namespace NetworkOptimizer.Tests
{
    public class StartTests
    {
        static readonly string[] Headers = { "- Ottimizzazioni Generali -", "- Ottimizzazioni Rete Cablata -", "- Ottimizzazioni Rete WiFi -" };

        /// <summary>Program.Main as the user starts it.</summary>
        static void Start() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);

        /// <summary>
        /// xUnit runs this constructor before each test; deleting the key, with no error when it is
        /// missing, is what lets ShouldShowDisclaimer be true again at the start of each test.
        /// </summary>
        public StartTests() => Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Neptimizer", false);

        [Fact]
        public void StartShowsTheDisclaimerThenTheMainWindowWithItsSections()
        {
            Assert.True(DisclaimerForm.ShouldShowDisclaimer());
            string[] items = null;

            // The disclaimer is accepted; the main window's list is copied and the window closed,
            // which lets Start return.
            var forms = Ui.Run(Start, form =>
            {
                if (form is DisclaimerForm)
                    Ui.Click(form, "Accetto");
                else
                {
                    items = Ui.List(form).Items.Cast<object>().Select(i => i.ToString()).ToArray();
                    form.Close();
                }
            });

            Assert.Equal(new[] { typeof(DisclaimerForm), typeof(MainForm) }, forms.Select(f => f.GetType()));
            // Headers are the only items without the four-space indent.
            Assert.Equal(Headers, items.Where(i => !i.StartsWith("    ")));
            Assert.Equal(22, items.Count(i => i.StartsWith("    ")));
            // "Accetto" alone does not remember the choice.
            Assert.True(DisclaimerForm.ShouldShowDisclaimer());
        }

        [Fact]
        public void DisclaimerDeclinedEndsTheProgramAndAcceptedForGoodIsSkippedNextTime()
        {
            // After declining, the disclaimer is the only window that ever opens.
            var forms = Ui.Run(Start, form => Ui.Click(form, "Non accetto"));
            Assert.IsType<DisclaimerForm>(Assert.Single(forms));

            forms = Ui.Run(Start, form =>
            {
                if (form is DisclaimerForm)
                {
                    // Ticking this box before accepting is what stores the choice.
                    form.Controls.OfType<CheckBox>().Single(c => c.Text == "Non mostrare più questo messaggio").Checked = true;
                    Ui.Click(form, "Accetto");
                }
                else
                    form.Close();
            });
            Assert.Equal(2, forms.Count);
            Assert.False(DisclaimerForm.ShouldShowDisclaimer());

            // On the third start only the main window opens.
            forms = Ui.Run(Start, form => form.Close());
            Assert.IsType<MainForm>(Assert.Single(forms));
        }
    }
}

/*
 * Shows a notice that a subscription is running out or has run out, built from the days left, the
 * application name and the command to run, and closes itself ten seconds after it opens.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace JalveBex
{
    public partial class Dlg_SubscriptionInfo : Window
    {
        private DispatcherTimer timer;
        public Dlg_SubscriptionInfo(int daysLeft, string appName, string command)
        {
            InitializeComponent();
            // Zero and negative days both count as expired: -3 shows 0 days left, while 5 shows
            // "only 5 days left".
            if (daysLeft <= 0)
            {
                this.eilute1.Text = "Programos „" + appName + "“ prenumerata pasibaigusi!";
                this.eilute2.Text = "Liko 0 d.";
            }
            else
            {
                this.eilute1.Text = "Programos „" + appName + "“ prenumerata baigiasi!";
                this.eilute2.Text = "Liko tik " + daysLeft.ToString() + " d.";
            }
            this.Pastaba.Text = "Užsakykite prenumeratą suaktyvinę komandą „" + command + "“.";
            //Timer
            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(10) };
            timer.Tick += timer_Tick;
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first keeps it from ticking again once the window is closing.
            timer.Stop();
            this.Close();
        }
    }
}

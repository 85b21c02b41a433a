/*
 * Window that turns a scheduled automatic clean on or off and picks its interval in hours. At
 * construction it reads the current schedule from AutoTask. Afterwards each click on the check
 * box, or interval change while it is checked, writes through AutoTask.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MemCleanApp
{
    // 자동 정리를 켜고 끄며 간격을 고르는 창
    internal class MainForm : Form
    {
        private readonly CheckBox autoBox = new CheckBox { Text = "자동 정리", Location = new Point(12, 14), AutoSize = true };
        private readonly ComboBox hoursBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(120, 12), Width = 90 };
        private readonly Label messageLabel = new Label { Location = new Point(12, 48), AutoSize = true };

        public MainForm()
        {
            Text = "MemClean";
            ClientSize = new Size(340, 80);
            foreach (int h in AutoTask.Choices)
                hoursBox.Items.Add(h + "시간");
            int i = Array.IndexOf(AutoTask.Choices, AutoTask.GetHours());
            // If no interval is stored, or the stored one is not among Choices, IndexOf gives -1,
            // so the default interval's position is selected instead.
            hoursBox.SelectedIndex = i >= 0 ? i : Array.IndexOf(AutoTask.Choices, AutoTask.DefaultHours);
            autoBox.Checked = AutoTask.Exists();
            // Click fires after the box has toggled, so Checked already holds the state the user
            // asked for.
            autoBox.Click += delegate { Apply(autoBox.Checked); };
            // While automatic cleaning is off, a new interval only waits for the next enable.
            // While it is on, the task is registered again with the new hours.
            hoursBox.SelectedIndexChanged += delegate { if (autoBox.Checked) Apply(true); };
            Controls.AddRange(new Control[] { autoBox, hoursBox, messageLabel });
        }

        // 켜면 고른 간격으로 등록, 끄면 해제한다. 결과를 보이고 확인란은 실제 상태로 되돌린다
        private void Apply(bool on)
        {
            string message;
            if (on) AutoTask.Enable(AutoTask.Choices[hoursBox.SelectedIndex], out message);
            else AutoTask.Disable(out message);
            messageLabel.Text = message;
            autoBox.Checked = AutoTask.Exists();
        }
    }
}

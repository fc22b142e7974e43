/*
 * Drives a card encoder from a small form: the constructor builds read-only fields from
 * Program.MyGlobal, a card-type list and four buttons, and the Load handler then runs the job
 * chosen by Program.MyGlobal.ncpFlag. Each job calls one LockSDK.dll export and hands its status
 * code to ShowResult, which treats only 1 as success. Reading is the only job that changes the
 * fields, and only when the read succeeds. SetCard's type choice is sent to the DLL, not kept in
 * the form.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CSharpDemo
{
    /// <summary>
    /// The card window: shows the fields of Program.MyGlobal, or of the card after a read, and writes,
    /// reads, deletes or sets up the card on the encoder through LockSDK.dll. As it opens it does what
    /// the command asked: 1, 2, 8 and 9 write, 4 deletes, 5 reads.
    /// </summary>
    class IDD102 : Form
    {
        [DllImport("LockSDK.dll")]
        internal static extern int TP_Configuration(int lock_type);

        [DllImport("LockSDK.dll")]
        internal static extern int TP_MakeGuestCard(StringBuilder card_snr, string room_no, string checkin_time, string checkout_time, int iflags);

        [DllImport("LockSDK.dll")]
        internal static extern int TP_ReadGuestCard(StringBuilder card_snr, StringBuilder room_no, StringBuilder checkin_time, StringBuilder checkout_time);

        [DllImport("LockSDK.dll")]
        internal static extern int TP_CancelCard(StringBuilder card_snr);

        private TextBox txtRoom_no, txtSDateTime, txtEDateTime;
        private ListBox lstCardType;
        private Label lblResult;

        public IDD102()
        {
            Text = "Milock";
            ClientSize = new Size(360, 260);

            txtRoom_no = AddField("ห้อง", Program.MyGlobal.Room_no, 10);
            txtSDateTime = AddField("วันเข้า", Program.MyGlobal.SDateTime, 40);
            txtEDateTime = AddField("วันออก", Program.MyGlobal.EDateTime, 70);
            // The flag field is shown but not kept; WriteCard sends Program.MyGlobal.iFlags, not
            // this text.
            AddField("Flag", Program.MyGlobal.siFlags, 100);

            lstCardType = new ListBox { Location = new Point(10, 130), Size = new Size(200, 40) };
            lstCardType.Items.AddRange(new object[] { "RF57 (T5557 card)", "RF50 (Mifare card)" });
            // Index 0 is preselected so SetCard always sends a valid type even if the user never
            // picks one.
            lstCardType.SelectedIndex = 0;
            Controls.Add(lstCardType);

            // Writing needs a room, so the button stays disabled when Program.MyGlobal.Room_no is
            // null or empty; the Load path still calls WriteCard directly.
            AddButton("เขียนบัตร", 10, WriteCard).Enabled = !String.IsNullOrEmpty(Program.MyGlobal.Room_no);
            AddButton("อ่านบัตร", 95, ReadCard);
            AddButton("ลบบัตร", 180, DeleteCard);
            AddButton("ตั้งค่าบัตร", 265, SetCard);

            lblResult = new Label { Location = new Point(10, 220), Size = new Size(340, 30) };
            Controls.Add(lblResult);

            // The job runs in Load, not in the constructor, so it starts only once the form is
            // shown and every control exists for ShowResult to write to.
            Load += IDD102_Load;
        }

        private TextBox AddField(string cfLabel, string cfText, int nTop)
        {
            var txtField = new TextBox { Location = new Point(80, nTop), Size = new Size(200, 24), ReadOnly = true, Text = cfText };

            Controls.Add(new Label { Location = new Point(10, nTop), Size = new Size(70, 24), Text = cfLabel });
            Controls.Add(txtField);
            return txtField;
        }

        private Button AddButton(string cfText, int nLeft, EventHandler onClick)
        {
            var btnJob = new Button { Location = new Point(nLeft, 180), Size = new Size(85, 30), Text = cfText };

            btnJob.Click += onClick;
            Controls.Add(btnJob);
            return btnJob;
        }

        private void IDD102_Load(object sender, EventArgs e)
        {
            // Values not listed here, such as 3 or 6, run no job and leave the window waiting for
            // a button.
            switch (Program.MyGlobal.ncpFlag)
            {
                case 1:
                case 2:
                case 8:
                case 9:
                    WriteCard(sender, e);
                    break;

                case 4:
                    DeleteCard(sender, e);
                    break;

                case 5:
                    ReadCard(sender, e);
                    break;
            };
        }

        /// <summary>
        /// Status 1 is the only success; any other code is shown as a number, so a call that
        /// returns -1 ends as the job name, the failure text and -1.
        /// </summary>
        private void ShowResult(string cfJob, int nStatus, StringBuilder sbCardSnr)
        {
            if (nStatus == 1)
            {
                lblResult.Text = cfJob + " เรียบร้อย หมายเลขบัตร " + sbCardSnr;
            }
            else
            {
                lblResult.Text = cfJob + " ไม่สำเร็จ รหัส " + nStatus;
            };
        }

        private void WriteCard(object sender, EventArgs e)
        {
            // A 64-character buffer for the DLL to return the serial of the card it wrote.
            var sbCardSnr = new StringBuilder(64);

            ShowResult("เขียนบัตร", TP_MakeGuestCard(sbCardSnr, Program.MyGlobal.Room_no, Program.MyGlobal.SDateTime, Program.MyGlobal.EDateTime, Program.MyGlobal.iFlags), sbCardSnr);
        }

        private void ReadCard(object sender, EventArgs e)
        {
            StringBuilder sbCardSnr = new StringBuilder(64), sbRoom_no = new StringBuilder(64), sbSDateTime = new StringBuilder(64), sbEDateTime = new StringBuilder(64);
            Int32 nStatus = TP_ReadGuestCard(sbCardSnr, sbRoom_no, sbSDateTime, sbEDateTime);

            // The fields keep Program.MyGlobal's values unless the read returns 1, so a failed
            // read never blanks them.
            if (nStatus == 1)
            {
                txtRoom_no.Text = sbRoom_no.ToString();
                txtSDateTime.Text = sbSDateTime.ToString();
                txtEDateTime.Text = sbEDateTime.ToString();
            };
            ShowResult("อ่านบัตร", nStatus, sbCardSnr);
        }

        private void DeleteCard(object sender, EventArgs e)
        {
            var sbCardSnr = new StringBuilder(64);

            ShowResult("ลบบัตร", TP_CancelCard(sbCardSnr), sbCardSnr);
        }

        private void SetCard(object sender, EventArgs e)
        {
            // The list index is shifted by one, so RF57 is sent as type 1 and RF50 as type 2.
            Int32 nStatus = TP_Configuration(lstCardType.SelectedIndex + 1);

            lblResult.Text = (nStatus == 1) ? "ตั้งค่าบัตร " + lstCardType.SelectedItem + " เรียบร้อย" : "ตั้งค่าบัตร ไม่สำเร็จ รหัส " + nStatus;
        }
    }
}

/*
 * Runs the whole program through Program.Main with command-line arguments and checks the card
 * file, the IDD102 window's texts and any message box. The constructor gives every test its own
 * empty working folder with a blank card holding only the serial, and clears the shared
 * Program.MyGlobal fields. Milock hooks Application.Idle to read and close each form as it
 * appears, so Main returns without a user. Tests then compare the card's lines (serial, room,
 * check-in, check-out, flag) or the captured texts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CSharpDemo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs Program.Main as a user types the command, in a fresh working folder, on the
// stand-in encoder: the card is the file LockSDK.card there.
public class MilockTests
{
    const string Fields = "1.1.101,15/12/2026+14:00,16/12/2026+12:00,0";
    /// <summary>
    /// A fully written card in the same line order the tests assert on, reused for the read and
    /// delete tests.
    /// </summary>
    const string Written = "0A1B2C3D\n1.1.101\n2026-12-15 14:00:00\n2026-12-16 12:00:00\n0\n";

    readonly List<string> messages = new List<string>();
    string[] window;
    /// <summary>
    /// Runs on the IDD102 form before its texts are captured, so a test can click buttons first; by
    /// default it does nothing.
    /// </summary>
    Action<Form> onWindow = f => { };

    public MilockTests()
    {
        var cDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(cDir);
        Directory.SetCurrentDirectory(cDir);
        File.WriteAllText("LockSDK.card", "0A1B2C3D\n");
        Program.MyGlobal.Room_no = Program.MyGlobal.SDateTime = Program.MyGlobal.EDateTime = null;
    }

    // Reads and closes each window and message box that opens: window gets every text of IDD102.
    void Milock(params string[] args)
    {
        EventHandler idle = (s, e) =>
        {
            // The list is copied first because closing a form changes Application.OpenForms during
            // the loop.
            foreach (var f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f is IDD102)
                {
                    onWindow(f);
                    // A later IDD102 would overwrite this, so window holds the texts of the last
                    // one seen, and stays null if none opened.
                    window = f.Controls.Cast<Control>().Select(c => c.Text).ToArray();
                }
                else
                    messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                f.Close();
            }
        };
        Application.Idle += idle;
        // Main is non-public and static, so it is reached by reflection with the arguments as one
        // string array.
        try { typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args }); }
        finally { Application.Idle -= idle; }
    }

    static string[] Card() => File.ReadAllLines("LockSDK.card");

    [Fact]
    public void Command1WritesTheGuestCard()
    {
        // The fields arrive split over two arguments and are joined back into one list; the
        // day/month/year+time inputs come back as year-month-day times with seconds.
        Milock("1", "1.1.101,15/12/2026+14:00,", "16/12/2026+12:00,1");
        Assert.Equal(new[] { "0A1B2C3D", "1.1.101", "2026-12-15 14:00:00", "2026-12-16 12:00:00", "1" }, Card());
        Assert.Contains("เขียนบัตร เรียบร้อย หมายเลขบัตร 0A1B2C3D", window);
    }

    [Theory]
    [InlineData("3", 40000, 1)]
    [InlineData("2", 5, 60)]
    [InlineData("1", 2, 1440)]
    public void Command9WritesFromNowForTheAmount(string cOption, int nAmount, int nMinutes)
    {
        Milock("9", "1.1.101," + cOption + "," + nAmount + ",8");
        var caCard = Card();
        // Now is taken after the write, so each expected time is a window from ten seconds earlier
        // up to that moment.
        var dtNow = DateTime.Now;
        Assert.InRange(DateTime.Parse(caCard[2]), dtNow.AddSeconds(-10), dtNow);
        Assert.InRange(DateTime.Parse(caCard[3]), dtNow.AddMinutes(nAmount * nMinutes).AddSeconds(-10), dtNow.AddMinutes(nAmount * nMinutes));
        Assert.Equal("8", caCard[4]);
    }

    [Fact]
    public void Command5ReadsTheCardIntoTheWindow()
    {
        File.WriteAllText("LockSDK.card", Written);
        Milock("5");
        Assert.Contains("1.1.101", window);
        Assert.Contains("2026-12-15 14:00:00", window);
        Assert.Contains("2026-12-16 12:00:00", window);
        Assert.Contains("อ่านบัตร เรียบร้อย หมายเลขบัตร 0A1B2C3D", window);
    }

    [Fact]
    public void Command4LeavesABlankCard()
    {
        File.WriteAllText("LockSDK.card", Written);
        Milock("4");
        // Deleting keeps the serial line and removes every written field.
        Assert.Equal(new[] { "0A1B2C3D" }, Card());
        Assert.Contains("ลบบัตร เรียบร้อย หมายเลขบัตร 0A1B2C3D", window);
    }

    [Fact]
    public void Command6KeepsThePickedCardTypeAndCannotWriteWithoutARoom()
    {
        Button btnWrite = null;
        onWindow = f =>
        {
            // Picking the second type and clicking set should store lock_type=2, the index plus
            // one that SetCard sends.
            f.Controls.OfType<ListBox>().Single().SelectedIndex = 1;
            f.Controls.OfType<Button>().Single(b => b.Text == "ตั้งค่าบัตร").PerformClick();
            btnWrite = f.Controls.OfType<Button>().Single(b => b.Text == "เขียนบัตร");
        };
        Milock("6");
        Assert.Equal("lock_type=2", File.ReadAllText("LockSDK.ini").Trim());
        // The constructor cleared Room_no, so the write button must be disabled.
        Assert.False(btnWrite.Enabled);
    }

    [Theory]
    [InlineData(Written, "หมายเลขบัตร 0A1B2C3D\nห้อง 1.1.101\nวันเข้า 2026-12-15 14:00:00\nวันออก 2026-12-16 12:00:00")]
    [InlineData("0A1B2C3D\n", "อ่านบัตร ไม่สำเร็จ รหัส -2")]
    public void CommandTReadsTheCardIntoAMessage(string cCard, string cMessage)
    {
        File.WriteAllText("LockSDK.card", cCard);
        Milock("t");
        Assert.StartsWith(cMessage, messages.Single());
        // Command t answers with a message box only; a blank card gives status -2 rather than a
        // window.
        Assert.Null(window);
    }

    [Fact]
    public void NoCardOnTheEncoderShowsTheCodeAndWritesNothing()
    {
        // Without a card the write fails with -1, and the card file must not be created.
        File.Delete("LockSDK.card");
        Milock("1", Fields);
        Assert.Contains("เขียนบัตร ไม่สำเร็จ รหัส -1", window);
        Assert.False(File.Exists("LockSDK.card"));
    }

    [Fact]
    public void HelpShowsTheProgramDateAndTheCommands()
    {
        File.WriteAllText("milock.exe", "");
        // The message is expected to start with this write time, day first, taken from milock.exe
        // in the working folder.
        File.SetLastWriteTime("milock.exe", new DateTime(2026, 1, 2, 3, 4, 0));
        Milock("?");
        Assert.StartsWith("วันที่โปรแกรม 02/01/2026 3:04", messages.Single());
        Assert.Contains("Milock 5 --> อ่านบัตร", messages.Single());
        Assert.Null(window);
    }

    [Fact]
    public void MilockHavEchoesTheCommandAndTheJoinedFields()
    {
        // With Milock.hav present the program only echoes its input: the command in upper case and
        // the arguments joined.
        File.WriteAllText("Milock.hav", "");
        Milock("x", "a,", "b");
        Assert.Contains("PARAMETER: X", messages.Single());
        Assert.Contains("ตัวแปร : a,b", messages.Single());
        Assert.Null(window);
    }

    [Theory]
    [InlineData("2", "1.1.101,15/12/2026+14:00,16/12/2026+12:00", "ระบุ คำให้ครบถ้วน")]
    [InlineData("1", "1.1.101,15/12/2026+14:00,16/12/2026+12:00,2", "ระบุ Flag=0,1,8,128 เท่านั้น")]
    [InlineData("8", "1.1.101,3,5", "ระบุ คำให้ครบถ้วน")]
    [InlineData("9", "1.1.101,3,5,129", "ระบุ Flag=0,1,8,128 เท่านั้น")]
    [InlineData("1", "1.1.101,15/12/2026,16/12/2026+12:00,0", "ระบุ คำให้ครบถ้วน")]
    [InlineData("2", "1.1.101,15/12/2026+14:00,16/12/2026+12:00,A", "ระบุ Flag=0,1,8,128 เท่านั้น")]
    [InlineData("9", "1.1.101,3,five,0", "ระบุ [1,2],Time เป็นตัวเลข")]
    [InlineData("8", "1.1.101,3,5,A", "ระบุ Flag=0,1,8,128 เท่านั้น")]
    public void BadFieldsShowAMessageAndOpenNoWindow(string cCommand, string cFields, string cMessage)
    {
        Milock(cCommand, cFields);
        Assert.StartsWith(cMessage, messages.Single());
        Assert.Null(window);
        Assert.Equal(new[] { "0A1B2C3D" }, Card());
    }

    [Fact]
    public void AnEmptyCommandOpensTheWindow()
    {
        // A blank command still opens the window, with no job run.
        Milock(" ");
        Assert.NotNull(window);
    }

    [Fact]
    public void Command3ChecksTheFieldsOnly()
    {
        Milock("3", Fields);
        // Command 3 converts and stores the fields without a window or message, so only
        // Program.MyGlobal shows its effect.
        Assert.Equal("2026-12-16 12:00:00", Program.MyGlobal.EDateTime);
        Assert.Empty(messages);
        Assert.Null(window);
    }
}

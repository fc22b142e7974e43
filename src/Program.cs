/*
 * Parses the command line of a card-lock utility, checks its card-writing arguments into static
 * fields, and then shows help, reads a card, does nothing, or opens the IDD102 window. Main joins
 * every argument after the first into one comma-separated text, uppercases the first argument as
 * the command, and turns it into a number only when IsNumber accepts it. Commands 1 to 3 are
 * checked by nCheckWord and 8 to 9 by nCheckWord9. A failed check shows an error box and ends the
 * program before any window opens. The checks fill MyGlobal, so they run before the dispatch
 * switch.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace CSharpDemo
{
    static class Program
    {
        /// <summary>
        /// Process-wide state written by Main and by the check methods, each field keeping whatever
        /// its last writer stored.
        /// </summary>
        public class MyGlobal
        {
            /// <summary>
            /// cpFlag is the trimmed, uppercased first argument ("0" when none is given), ncpFlag
            /// is its numeric value or 0 when it is not numeric, and cpText is every later argument
            /// joined with no separator.
            /// </summary>
            public static string cpFlag;
            public static int ncpFlag;
            public static string cpText;

            /// <summary>
            /// Filled by nCheckWord or nCheckWord9 as text in yyyy-MM-dd HH:mm:ss form.
            /// </summary>
            public static string Room_no;
            public static string SDateTime;
            public static string EDateTime;

            /// <summary>
            /// Each parsed value is kept beside its raw text, and siOptions is the copy nCheckWord9
            /// switches on.
            /// </summary>
            public static Int32 iOptions;
            public static string siOptions;
            public static Int32 iTimes;
            public static string siTimes;
            public static Int16 iFlags;
            public static string siFlags;
            /// <summary>
            /// 1 when Milock.hav exists, else 0, as set by RunInSource.
            /// </summary>
            public static Int32 MilockHav;

        };

        private static bool RunInSource()
        {
            bool baTF;

            // The path is relative, so the check depends on the current working directory, not on
            // the program's folder.
            if (File.Exists("Milock.hav"))
                {
                baTF = true;
                MyGlobal.MilockHav = 1;
            }
                else
                {
                baTF = false;
                MyGlobal.MilockHav = 0;
            };

            return baTF;
        }

        private static void Pok_Mess(string cfWord)
        {
            // Every message uses the error icon, including the successful card read in TestMiLock,
            // and the trailing blank lines only pad the box.
            MessageBox.Show(cfWord + Environment.NewLine + Environment.NewLine + Environment.NewLine, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        private static int nCheckWord()
        {
            // Splitting an empty text still yields one element, so an empty cpText fails the
            // four-word check.
            var caWords = MyGlobal.cpText.Split(',');
            Int32 i;
            Int32 nStatus;

            i = 0;
            nStatus = 1;
            // The count equals caWords.Length, and exactly four words are required.
            foreach (var csWord in caWords)
            {
                i++;
            };
            if (i == 4)
            {
                MyGlobal.Room_no = caWords[0];

                var cinDate = caWords[1];
                var coutDate = caWords[2];
                MyGlobal.siFlags = caWords[3];

                // A non-numeric or out-of-range flag becomes -1, so the switch below shows the flag
                // message.
                if (!Int16.TryParse(caWords[3], out MyGlobal.iFlags)) { MyGlobal.iFlags = -1; };
                // Each date needs dd/mm/yyyy+hh:mm, 16 characters.
                if ((cinDate.Length < 16) || (coutDate.Length < 16))
                {
                    Pok_Mess("ระบุ คำให้ครบถ้วน");
                    return 0;
                };
                //started
                MyGlobal.SDateTime = cinDate.Substring(6, 4) + "-" + cinDate.Substring(3, 2) + "-" + cinDate.Substring(0, 2);
                MyGlobal.SDateTime = MyGlobal.SDateTime + " " + cinDate.Substring(11, 5) + ":00";

                MyGlobal.EDateTime = coutDate.Substring(6, 4) + "-" + coutDate.Substring(3, 2) + "-" + coutDate.Substring(0, 2);
                MyGlobal.EDateTime = MyGlobal.EDateTime + " " + coutDate.Substring(11, 5) + ":00";


                // Only 0, 1, 8 and 128 pass, and the -1 from a failed parse lands in default. The
                // dates are already stored even when this check fails.
                switch (MyGlobal.iFlags)
                {
                    case 0:
                        break;
                    case 1:
                        break;
                    case 8:
                        break;
                    case 128:
                        break;
                    default:
                        nStatus = 0;
                        Pok_Mess("ระบุ Flag=0,1,8,128 เท่านั้น");
                        break;
                };

            }
            else
                {
                nStatus = 0;
                Pok_Mess("ระบุ คำให้ครบถ้วน");
                };

            return nStatus;
        }

        private static void Help4MiLock()
        {
            string sTempString;


            sTempString = "";

            if (File.Exists("LockSDK_Demo.exe"))
            {
                // If both executables exist, the later check for milock.exe overwrites this date,
                // and if neither exists the date part stays empty.
                sTempString = System.IO.File.GetLastWriteTime("LockSDK_Demo.exe").ToString("dd/MM/yyyy H:mm zzz");
            }

            if (File.Exists("milock.exe"))
            {
                sTempString = System.IO.File.GetLastWriteTime("milock.exe").ToString("dd/MM/yyyy H:mm zzz");
            }

            sTempString = sTempString + Environment.NewLine + "Milock.hav" + " สำหรับตรวจสอบตัวแปรต่างๆ";

            MessageBox.Show(
                "วันที่โปรแกรม " + sTempString 
                + Environment.NewLine
                + Environment.NewLine + "Milock ? --> แนะนำการใช้โปรแกรม"
                + Environment.NewLine + "Milock 1 ff.rr.room,dd/mm/yyyy+hh:mm,dd/mm/yyyy+hh:mm,nflag"
                + Environment.NewLine + "Milock 2 ff.rr.room,dd/mm/yyyy+hh:mm,dd/mm/yyyy+hh:mm,nflag"

                + Environment.NewLine + "Milock 4 --> ลบบัตร"

                + Environment.NewLine + "Milock 5 --> อ่านบัตร"

                + Environment.NewLine + "Milock 6 --> ตั้งค่าบัตร"

                + Environment.NewLine + "Milock 9 ff.rr.room,[1,2],Time,nflag --> เขียนบัตรตามเนื่องไขต่างๆ" + Environment.NewLine + Environment.NewLine

                , "", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static bool IsNumber()
        {
            string caDigit;
            bool bStatus;

            caDigit = "0123456789";
            // This is a substring test, so any run of consecutive digits passes: "1", "89" and
            // "345" are true, "13", "A" and "" are false. Main parses cpFlag only when this is true.
            bStatus = (MyGlobal.cpFlag != "") && caDigit.Contains(MyGlobal.cpFlag); 

            return bStatus;
        }

        private static void TestMiLock()
        {
            // Each buffer has capacity 64 for TP_ReadGuestCard to fill.
            StringBuilder sbCardSnr = new StringBuilder(64), sbRoom_no = new StringBuilder(64), sbSDateTime = new StringBuilder(64), sbEDateTime = new StringBuilder(64);
            Int32 nStatus;

            nStatus = IDD102.TP_ReadGuestCard(sbCardSnr, sbRoom_no, sbSDateTime, sbEDateTime);
            // Only a return of 1 counts as success, and any other value is shown as the error
            // code.
            if (nStatus == 1)
            {
                Pok_Mess("หมายเลขบัตร " + sbCardSnr + Environment.NewLine + "ห้อง " + sbRoom_no + Environment.NewLine + "วันเข้า " + sbSDateTime + Environment.NewLine + "วันออก " + sbEDateTime);
            }
            else
            {
                Pok_Mess("อ่านบัตร ไม่สำเร็จ รหัส " + nStatus);
            };
        }

        private static int nCheckWord9()
        {
            var caWords = MyGlobal.cpText.Split(',');
            Int32 i, nStatus;
            DateTime dt;

            i = 0;
            nStatus = 1;
            foreach (var csWord in caWords)
            {
                i++;
            };
            if (i == 4)
            {
                MyGlobal.Room_no = caWords[0];
                

                MyGlobal.siOptions = caWords[1];
                // Both parse failures only mark the status, so one message covers either bad
                // number.
                if (!Int32.TryParse(caWords[1], out MyGlobal.iOptions)) { nStatus = 0; };

                MyGlobal.siTimes = caWords[2];
                if (!Int32.TryParse(caWords[2], out MyGlobal.iTimes)) { nStatus = 0; };

                MyGlobal.siFlags = caWords[3];
                if (!Int16.TryParse(caWords[3], out MyGlobal.iFlags)) { MyGlobal.iFlags = -1; };

                if (nStatus == 0)
                {
                    Pok_Mess("ระบุ [1,2],Time เป็นตัวเลข");
                    return nStatus;
                };

                // The start is always the current time, and the end begins equal to it before
                // being moved by iTimes in the unit picked below.
                dt = DateTime.Now;
                MyGlobal.SDateTime = dt.ToString("yyyy-MM-dd HH:mm:ss");

                dt = DateTime.Now;
                MyGlobal.EDateTime = dt.ToString("yyyy-MM-dd HH:mm:ss");

                // Matching is on the raw text, so "03" parses to 3 but still falls to default.
                // Example: option "2" with Time 5 gives an end five hours after now, while option
                // "1" or any other text counts days.
                switch (MyGlobal.siOptions)
                {
                    case "3":
                        dt = DateTime.Now;
                        dt = dt.AddMinutes(MyGlobal.iTimes);
                        MyGlobal.EDateTime = dt.ToString("yyyy-MM-dd HH:mm:ss"); 
                        break;

                    case "2":
                        dt = DateTime.Now;
                        dt = dt.AddHours(MyGlobal.iTimes);
                        MyGlobal.EDateTime = dt.ToString("yyyy-MM-dd HH:mm:ss"); 
                        break;

                    default:
                        dt = DateTime.Now;
                        dt = dt.AddDays(MyGlobal.iTimes);
                        MyGlobal.EDateTime = dt.ToString("yyyy-MM-dd HH:mm:ss"); 
                        break;
                };


                switch (MyGlobal.iFlags)
                {
                    case 0:
                        break;
                    case 1:
                        break;
                    case 8:
                        break;
                    case 128:
                        break;
                    default:
                        nStatus = 0;
                        Pok_Mess("ระบุ Flag=0,1,8,128 เท่านั้น");
                        break;
                };

            }
            else
            {
                nStatus = 0;
                Pok_Mess("ระบุ คำให้ครบถ้วน");
            };

            return nStatus;
        }


        [STAThread]
        static void Main(string[] args)
        {
            MyGlobal.cpFlag = "";
            MyGlobal.cpText = "";
            // With no arguments the command is "0", which reaches the default case and opens the
            // window.
            if (args.Length == 0)
            {
                MyGlobal.cpFlag = "0";
            }
            else
                {
                MyGlobal.cpFlag = args[0];


                for (int i = 1; i < args.Length; i++)
                {
                    // Arguments are joined with no separator, so the two arguments "101," and "a"
                    // become "101,a".
                    MyGlobal.cpText = MyGlobal.cpText + args[i];
                };

            };

            MyGlobal.cpFlag = MyGlobal.cpFlag.Trim().ToUpper();
            MyGlobal.cpText = MyGlobal.cpText.Trim();

            //check Milock.hav
            if (RunInSource())
            {
                Pok_Mess("ตรวจสอบ ส่วนรับค่า " + Environment.NewLine + Environment.NewLine + "PARAMETER: "+ MyGlobal.cpFlag + Environment.NewLine + Environment.NewLine + "ตัวแปร : " + MyGlobal.cpText);
            };




            // IsNumber guards Int32.Parse, so a non-digit command such as "T" or "?" gets 0 and
            // skips both checks.
            if (IsNumber())
            {
                MyGlobal.ncpFlag = Int32.Parse(MyGlobal.cpFlag);

            }
            else
            {
                MyGlobal.ncpFlag = 0;
            };


            // Command 3 is checked here but does nothing in the switch below, so it only reports
            // input errors.
            if ((MyGlobal.ncpFlag >= 1) && (MyGlobal.ncpFlag <= 3))
            {
                if (nCheckWord() == 0) { return; };
            };

            if ( (MyGlobal.ncpFlag >= 8) && (MyGlobal.ncpFlag <= 9))
            {
                if (nCheckWord9() == 0) { return; };
            };


            // The switch uses the text command, so "1", "2", "8", "9" and any unlisted text open
            // the IDD102 window, while "X" and "3" end without a window.
            switch (MyGlobal.cpFlag)
            {
                case "X":
                    break;

                case "?":
                    Help4MiLock();
                    break;

                case "T":
                    //test
                    TestMiLock();
                    break;

                case "3":
                    break;


                default:
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new IDD102());
                    break;

            }



        }
    }
}

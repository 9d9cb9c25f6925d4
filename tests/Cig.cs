/*
 * Builds the SR41 records that the tests feed to the program. Record lays fields into a
 * 238-character line, and each per-type builder fixes its fields' positions, with dates taken from
 * today. TwoWorkers assembles a complete file and Write saves it with CRLF endings. Presenter and
 * CompanyAndPeriod fill Form2 and Form6 with data matching those records.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Tests
{
    // SR41 CIG files for the tests, dated from today so that the program's date checks hold
    public static class Cig
    {
        public const string Presentatore = "1234567860";
        public const string Azienda = "9876543240";
        public const string Sede = "4900";
        public const string Rossi = "RSSMRA80A01H501U";
        public const string Bianchi = "BNCLRA85M41F205C";
        /// <summary>
        /// Dal is the first day of the previous month. If today falls in March, Dal is 1 February,
        /// and Al, one month on less a day, is 28 or 29 February.
        /// </summary>
        public static readonly DateTime Dal = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
        public static readonly DateTime Al = Dal.AddMonths(1).AddDays(-1);

        public static string Day(DateTime day)
        {
            return day.ToString("yyyyMMdd");
        }

        // the period folder, as gest_folder and Form6 name it
        public static string Period
        {
            // The 18-character prefix, the ten-digit Azienda and a backslash make 29 characters,
            // so Period.Substring(29) is the period folder's own name.
            get { return "c:\\CIG_SM\\CIG_AZI_" + Azienda + "\\" + Day(Dal) + "_" + Day(Al) + "_" + Sede + "_0"; }
        }

        // a record of 238 characters: its type, then the fields at their positions
        public static string Record(string type, params object[] fields)
        {
            // Fields come as position, text pairs: Record("20", 2, "000001") gives 20000001 and
            // then 230 spaces. A type that is already a whole record keeps its length, so the same
            // call also patches existing records. A field that ends past 238 makes CopyTo throw.
            char[] record = type.PadRight(238).ToCharArray();
            for (int i = 0; i < fields.Length; i += 2)
            {
                ((string)fields[i + 1]).CopyTo(0, record, (int)fields[i], ((string)fields[i + 1]).Length);
            }
            return new string(record);
        }

        public static string Header()
        {
            return Record("00", 2, "STUDIO PRESENTATORE SRL", 34, "VIA ROMA", 66, "1", 71, "MILANO", 94, "MI", 96, "20100",
                101, Sede, 105, "02123456", 119, "12345678901", 135, Presentatore, 145, "D", 146, "SM_CIG", 158, Day(DateTime.Today),
                166, new string('0', 21), 187, "E", 188, "studio@esempio.it");
        }

        public static string Company()
        {
            return Record("10", 2, Azienda, 12, "OFFICINE RIUNITE SPA", 44, "VIA DANTE", 76, "10", 81, "MONZA", 104, "MB", 106, "20900",
                111, "01234567890", 127, Day(Dal), 135, Day(Al), 143, "000123", 149, Day(Dal.AddDays(-20)), 157, "123456789012",
                169, Day(Dal.AddDays(-10)), 177, "000000", 183, "40005", 188, "40005", 193, "00000", 198, "0001", 202, "000000000",
                211, "E", 212, "00000000", 220, new string('0', 18));
        }

        public static string Worker(int prog, string name, string birth, string cf, string sex, string payment)
        {
            string record = Record("20", 2, prog.ToString("000000"), 8, name, 40, birth, 48, "MILANO", 71, "MI", 73, sex, 74, "VIA VERDI 1",
                106, "20100", 111, "MILANO", 134, "MI", 146, cf, 162, "1", 166, "20100101", 174, "00000000", 182, "0000", 186, "0002",
                190, "1234567890", 200, "1", 201, "N", 202, "3", 226, payment);
            // Only payment C gets bank data: 23 characters from 203, ending just before the
            // payment code at 226, and four more at 230.
            return payment == "C" ? Record(record, 203, "X0542811101000000123456", 230, "IT60") : record;
        }

        public static string Tfr(int prog)
        {
            return Record("30", 2, prog.ToString("000000"), 8, new string('0', 56), 64, "GAU246700001000I", 80, "       00000000 ");
        }

        // one month of the period: the hours in its second week, the schedule code of the worker
        public static string Month(int prog, string hours, string schedule)
        {
            // The month is one run from position 2: prog at 2, 01 at 8, year and month at 10 and
            // 14, hours at 23, and January 1 of the current year at 133 to 140. The schedule comes
            // last, at 168.
            return Record("40", 2, prog.ToString("000000") + "01" + Dal.ToString("yyyyMM") + "0" + "00000" + "0" + hours + new string('0', 20)
                + "00950" + "0000" + "0000" + "0000000" + new string('0', 16) + "0000000" + "000000" + "40005" + "00150000" + "N0" + "0000" + "20"
                + "0000000000000000" + DateTime.Today.Year + "0101" + "NNN" + new string('0', 24) + schedule);
        }

        public static string Extra(int prog)
        {
            string empty = new string('0', 28) + " " + new string('0', 28);
            return Record("50", 2, prog.ToString("000000") + "20150101" + "20150630" + "2015" + "13" + "000800" + "A" + "0950" + "0000"
                + "00000000" + "00000000" + "0000" + empty + empty + empty);
        }

        public static string Totals(int workers, int hours)
        {
            // Totals(2, 2400) writes 000002 and then 00002400 from position 2.
            return Record("80", 2, workers.ToString("000000") + hours.ToString("00000000") + new string('0', 50) + new string('0', 58));
        }

        public static string Footer(int workers, int tfr, int months, int extra)
        {
            // Seven-digit counts follow Sede and a fixed 0000001. Footer(2, 1, 2, 1) counts two
            // records 20, one 30, two 40 and one 50, as TwoWorkers has.
            return Record("90", 2, Sede + "0000001" + workers.ToString("0000000") + tfr.ToString("0000000") + months.ToString("0000000")
                + extra.ToString("0000000") + "0000000" + "0000000" + "0000001");
        }

        // two workers: Rossi with records 30, 40 (schedule 01) and 50, Bianchi with a record 40; CRLF ends each record, as on Windows
        public static string[] TwoWorkers()
        {
            return new[]
            {
                Header(), Company(),
                Worker(1, "ROSSI/MARIO", "19800101", Rossi, "M", "C"), Tfr(1), Month(1, "1600", "01"), Extra(1),
                Worker(2, "BIANCHI/LAURA", "19850801", Bianchi, "F", "L"), Month(2, "0800", "00"),
                Totals(2, 2400), Footer(2, 1, 2, 1)
            };
        }

        // Form2 and Form6 answered with the presenter, the company and the period of these files
        public static void Presenter(Form form2)
        {
            // The last value is Presentatore, which the Excel test expects at position 135 of the
            // header record.
            Ui.Fill(form2, "presentatore", "STUDIO PRESENTATORE SRL", "12345678901", "VIA ROMA", "1", "MILANO", "MI", "20100",
                "studio@esempio.it", "02123456", Presentatore);
            Ui.Press(form2, "Conferma");
        }

        // the lines of the company and period files, in the order of Form6's boxes
        public static readonly string[] CompanyLines = { "OFFICINE RIUNITE SPA", "01234567890", "VIA DANTE", "10", "MONZA", "MB", "20900", Azienda,
            "ufficio@officine.it", "039123456" };
        public static readonly string[] PeriodLines = { Day(Dal), Day(Al), "123", Day(Dal.AddDays(-20)), "123456789012", Day(Dal.AddDays(-10)),
            "4000", "5", "00", "4000", "5", "00", Sede, "00" };

        public static void CompanyAndPeriod(Form form6)
        {
            Ui.Fill(form6, "azienda", CompanyLines);
            Ui.Fill(form6, "periodo", PeriodLines);
            Ui.Press(form6, "Conferma");
        }

        public static string Write(string folder, string name, string[] records)
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            // Records are joined with CRLF and the file ends with one too, so each record, the
            // last included, is a full line.
            File.WriteAllText(file, string.Join("\r\n", records) + "\r\n");
            return file;
        }
    }
}

/*
 * Fills a PDF form template with one worker's data, read from fixed-width text records already
 * held in fields of Form1 (record10, record20, record30, records40, record50, record90 and the
 * schedule table rec_or). It writes the result as a new PDF inside pdf_folder. gest_folder picks
 * or creates that folder, asking the user before reusing one that already holds PDFs, so it has to
 * run before riempi_pdf. riempi_pdf cuts each value out of its record at a fixed offset, reformats
 * it and writes it into a named AcroForm field. It also stamps a page footer and an optional
 * company logo. Bad values are mostly reported through message boxes rather than by stopping.
 */
using System;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.IO;

namespace sm_cig_pdf
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Every Substring call assumes its record is long enough for the offset used (record20 up
        /// to 234 characters). A shorter record throws ArgumentOutOfRangeException, and the
        /// document is then never written. Later steps may overwrite fields set by earlier ones, so
        /// the order of the blocks decides which value wins.
        /// </summary>
        public void riempi_pdf()
        {

            // The worker's name goes on screen. Refresh repaints the box at once, which is needed
            // because this method runs without returning to the message loop. textBox1.Text is
            // reused later to name the worker in error messages.
            textBox1.Text = record20.Substring(8, 32);
            this.textBox1.Refresh();
            pdfReader = new PdfReader(VariabiliGlobali.Globals.path_pgm + "\\SM_CIG.srn");
            bool cont_read = false;
            // The name is made of characters 4-7 of record20, an underscore, and the 16-character
            // code at offset 146. FileMode.Create overwrites a PDF of the same name.
            newFile = pdf_folder + "/" + record20.Substring(4, 4) + "_" + record20.Substring(146, 16) + ".pdf";
            FileStream pdfOutput = new FileStream(newFile, FileMode.Create);
            pdfStamper = new PdfStamper(pdfReader, pdfOutput);
            try
            {
                acroFields = pdfStamper.AcroFields;
                // The 32-character name block holds the surname and the given name separated by
                // '/'. A block with no '/' makes temp[1] throw.
                String d_1 = record20.Substring(8, 32);
                temp = d_1.Split('/');
                acroFields.SetField("cognome", temp[0]);
                acroFields.SetField("nome", temp[1]);
                acroFields.SetField("com_res", record20.Substring(111, 23));
                // Dates are stored as YYYYMMDD and rearranged to DD/MM/YYYY, so "19800315" becomes
                // "15/03/1980".
                acroFields.SetField("datanascita", record20.Substring(46, 2) + "/" + record20.Substring(44, 2) + "/" + record20.Substring(40, 4));
                acroFields.SetField("codfisc", record20.Substring(146, 16));
                acroFields.SetField("comune_nasc", record20.Substring(48, 23));
                acroFields.SetField("prov_nasc", record20.Substring(71, 2));
                // With province code "EE", the birth municipality text at 48 is written as the
                // birth country instead of ITALIA.
                if (record20.Substring(71, 2).ToUpper() != "EE")
                {
                    acroFields.SetField("stato_nasc", "ITALIA");
                }
                else acroFields.SetField("stato_nasc", record20.Substring(48, 23));
                acroFields.SetField("cittadinanza", "N.D.");
                acroFields.SetField("ind_res", record20.Substring(74, 32));
                acroFields.SetField("prov_res", record20.Substring(134, 2));

                acroFields.SetField("cap_res", record20.Substring(106, 5));
                // Only "M" selects option "1". Any other character, including a blank, selects
                // "2".
                if (record20.Substring(73, 1).ToUpper() == "M")
                    acroFields.SetField("sesso", "1");
                else acroFields.SetField("sesso", "2");
                // The area code at 186 and the number at 190 are joined with '-'. An all-zero
                // number leaves the field as the template has it.
                if (record20.Substring(190, 10) != "0000000000")
                {
                    acroFields.SetField("num_tel", record20.Substring(186, 4) + "-" + record20.Substring(190, 10));
                }
                acroFields.SetField("num_cell", "");

                acroFields.SetField("tit_studio", record20.Substring(202, 1));
                acroFields.SetField("st_civile", record20.Substring(200, 1));
                acroFields.SetField("MATRICOLA AZ", record10.Substring(2, 10));
                // The numeric check keeps Convert.ToInt32 from throwing. The conversion drops
                // leading zeros, so "000123" becomes "123".
                if (IsNumeric(record10.Substring(143, 6)))
                {
                    acroFields.SetField("decr_conc", Convert.ToInt32(record10.Substring(143, 6)).ToString());
                }
                else acroFields.SetField("decr_conc", "n.d.");
                acroFields.SetField("DATA DI ASSUNZIONE", record20.Substring(172, 2) + "/" + record20.Substring(170, 2) + "/" + record20.Substring(166, 4));
                // An end date of all zeros means none is set, and the field is left untouched.
                if (record20.Substring(174, 8) != "00000000")
                    acroFields.SetField("DATA DI CESSAZIONE", record20.Substring(180, 2) + "/" + record20.Substring(178, 2) + "/" + record20.Substring(174, 4));
                acroFields.SetField("qualif", record20.Substring(162, 1).ToUpper());

                // This start date comes from record10 at offset 127 (YYYYMMDD). The records40[1]
                // block below may replace it with a later date.
                acroFields.SetField("B_dal_1", record10.Substring(133, 2) + "/" + record10.Substring(131, 2) + "/" + record10.Substring(127, 4));
                // The qualification character at 162 picks one of two hour blocks in record10.
                // Codes 1, 7, W, O and 4 use offsets 183-187 plus 214; all others use 188-192 plus
                // 216. In each block the first four digits are HHMM hours and the fifth is the day
                // count, so "38005" shows "38,00" hours and 5 days. companyHours (5 + 2
                // characters) is kept for comparison with workHours.
                if (record20.Substring(162, 1) == "1" || record20.Substring(162, 1) == "7" || record20.Substring(162, 1) == "W" || record20.Substring(162, 1) == "O" || record20.Substring(162, 1) == "4")
                {
                    companyHours = record10.Substring(183, 5) + record10.Substring(214, 2);
                    acroFields.SetField("B_giorni_1", record10.Substring(187, 1));
                    acroFields.SetField("B_ore_1", record10.Substring(183, 2) + "," + record10.Substring(185, 2));
                    acroFields.SetField("B_dal_2", "n.d.");
                    acroFields.SetField("B_giorni_2", "");
                    acroFields.SetField("B_ore_2", "");

                }
                else
                {
                    companyHours = record10.Substring(188, 5) + record10.Substring(216, 2);
                    acroFields.SetField("B_giorni_1", record10.Substring(192, 1));
                    acroFields.SetField("B_ore_1", record10.Substring(188, 2) + "," + record10.Substring(190, 2));
                    acroFields.SetField("B_dal_2", "n.d.");
                    acroFields.SetField("B_giorni_2", "");
                    acroFields.SetField("B_ore_2", "");
                }
                // records40[1] is the first monthly record. An empty string means there is none,
                // and the whole schedule, union and LSU section is skipped.
                if (records40[1].Length > 0)
                {
                    // initialDate is the first day of the record's month (YYYYMM at 10 plus "01").
                    // Comparing YYYYMMDD strings orders them by date. Example: a record10 date of
                    // 20200110 and month 202003 give "20200301", which is later, so B_dal_1
                    // becomes 01/03/2020.
                    initialDate = records40[1].Substring(10, 6) + "01";
                    if (initialDate.CompareTo(record10.Substring(127, 8)) > 0)
                        acroFields.SetField("B_dal_1", "01/" + records40[1].Substring(14, 2) + "/" + records40[1].Substring(10, 4));
                    // A non-zero date at 117 that is later than initialDate overrides both earlier
                    // values. This check must stay after the month check for that precedence to
                    // hold.
                    if (records40[1].Substring(117, 8) != "00000000")
                    {
                        if (records40[1].Substring(117, 8).CompareTo(initialDate) > 0)
                            acroFields.SetField("B_dal_1",
                                records40[1].Substring(123, 2) + "/"
                                + records40[1].Substring(121, 2) + "/"
                                + records40[1].Substring(117, 4));
                    }
                    // A blank schedule code is treated as "00", which skips the rec_or lookup
                    // below.
                    cod_orario = records40[1].Substring(168, 2);
                    if (cod_orario == "  ")
                    {
                        cod_orario = "00";
                    }
                    // workHours is built in the same 7-character shape as companyHours: the 5
                    // characters at 96 plus the 2-character code, or "00" when the code is blank.
                    // This lets the two be compared as strings.
                    if (records40[1].Substring(168, 2) == "  ") 
                    {
                        workHours = records40[1].Substring(96, 5) + "00";
                    }
                    else
                    {
                        workHours = records40[1].Substring(96, 5) + records40[1].Substring(168, 2);
                    }

                    // When the monthly record's hours differ from the company block and are not
                    // all zeros, its own hours and day count replace the values set from record10.
                    if (workHours != companyHours & workHours != "0000000")
                    {
                        acroFields.SetField("B_giorni_1", records40[1].Substring(100, 1));
                        acroFields.SetField("B_ore_1", records40[1].Substring(96, 2) + "," + records40[1].Substring(98, 2));
                        acroFields.SetField("B_dal_2", "n.d.");
                        acroFields.SetField("B_giorni_2", "");
                        acroFields.SetField("B_ore_2", "");
                    }
                    // cont_read records whether a row of rec_or matched workHours.
                    cont_read = false;
                    if (cod_orario != "00")
                    {
                        // rec_or is read from index 1 to num_or. Each row starts with the
                        // 7-character key, followed by seven 4-character daily values at 8, 13, …,
                        // 38. Setting orarioRow past num_or ends the loop at the first match.
                        for (orarioRow = 1; orarioRow <= num_or; orarioRow++)
                        {

                            if (workHours == rec_or[orarioRow].Substring(0, 7))
                            {
                                cont_read = true;

                                acroFields.SetField("B_lun", rec_or[orarioRow].Substring(8, 4));
                                acroFields.SetField("B_mart", rec_or[orarioRow].Substring(13, 4));
                                acroFields.SetField("B_merc", rec_or[orarioRow].Substring(18, 4));
                                acroFields.SetField("B_giov", rec_or[orarioRow].Substring(23, 4));
                                acroFields.SetField("B_ven", rec_or[orarioRow].Substring(28, 4));
                                acroFields.SetField("B_sab", rec_or[orarioRow].Substring(33, 4));
                                acroFields.SetField("B_dom", rec_or[orarioRow].Substring(38, 4));
                                orarioRow = num_or + 1;

                            }
                        }
                        // When the code was not "00" and no row matched, every day shows "N.I.".
                        if (!cont_read)
                        {
                            acroFields.SetField("B_lun", "N.I.");
                            acroFields.SetField("B_mart", "N.I.");
                            acroFields.SetField("B_merc", "N.I.");
                            acroFields.SetField("B_giov", "N.I.");
                            acroFields.SetField("B_ven", "N.I.");
                            acroFields.SetField("B_sab", "N.I.");
                            acroFields.SetField("B_dom", "N.I.");
                        }

                    }
                    // For iTextSharp's "flags" property, 4 is the print flag: it replaces the
                    // widget flags so the field is shown and printed. The union code from
                    // records40[1] at 111 takes precedence over the one in record20 at 182. The
                    // two codes are "3" (code present) and "2" (neither present), the export
                    // values expected by the template's check boxes.
                    if (records40[1].Substring(111, 4) != "0000" || record20.Substring(182, 4) != "0000")
                    {
                        acroFields.SetFieldProperty("cod_sind", "flags", 4, null);
                        acroFields.SetFieldProperty("sigla_sind", "flags", 4, null);
                        if (records40[1].Substring(111, 4) != "0000")
                            acroFields.SetField("cod_sind", records40[1].Substring(111, 4));
                        else acroFields.SetField("cod_sind", record20.Substring(182, 4));
                        acroFields.SetField("sind_si/no", "3");
                        acroFields.SetField("sigla_sind", "n.d.");
                    }

                    else
                    {
                        acroFields.SetField("sind_si/no", "2");
                    }
                    // The LSU flag at 109 works the same way: "S" shows the four info fields
                    // filled with "n.d." and sets "3", and anything else sets "2".
                    if (records40[1].Substring(109, 1).ToUpper() == "S")
                    {
                        acroFields.SetField("LSU_si/no", "3");
                        acroFields.SetFieldProperty("info_LSU_1", "flags", 4, null);
                        acroFields.SetFieldProperty("info_LSU_2", "flags", 4, null);
                        acroFields.SetFieldProperty("info_LSU_3", "flags", 4, null);
                        acroFields.SetFieldProperty("info_LSU_4", "flags", 4, null);
                        acroFields.SetField("info_LSU_1", "n.d.");
                        acroFields.SetField("info_LSU_2", "n.d.");
                        acroFields.SetField("info_LSU_3", "n.d.");
                        acroFields.SetField("info_LSU_4", "n.d.");
                    }
                    else
                    {
                        acroFields.SetField("LSU_si/no", "2");
                    }
                }
                // The payment mode character at 226 decides the box: L or A tick ck_mod/pag, and C
                // or T tick CC. Any other character ticks neither.
                if (record20.Substring(226, 1).ToUpper() == "L")
                    acroFields.SetField("ck_mod/pag", "1");
                if (record20.Substring(226, 1).ToUpper() == "A")
                    acroFields.SetField("ck_mod/pag", "1");
                if (record20.Substring(226, 1).ToUpper() == "C")
                    acroFields.SetField("CC", "1");
                if (record20.Substring(226, 1).ToUpper() == "T")
                    acroFields.SetField("CC", "1");
                if (record20.Substring(226, 1).ToUpper() == "C" || record20.Substring(226, 1).ToUpper() == "T")
                {
                    // The bank coordinates are the single character at 203, two 5-digit codes at
                    // 204 and 209, and a 12-character account at 214. If any checked piece is all
                    // zeros, a warning is shown and the payment is switched to ck_mod/pag with CC
                    // cleared to "0".
                    if (record20.Substring(203, 2) == "00" || record20.Substring(204, 5) == "00000" || record20.Substring(209, 5) == "00000" || record20.Substring(214, 12) == "000000000000")
                    {
                        System.Windows.Forms.MessageBox.Show("Coordinata bancaria errata " + record20.Substring(8, 25));
                        acroFields.SetField("ck_mod/pag", "1");
                        acroFields.SetField("CC", "0");
                    }
                }

                if (record20.Substring(226, 1).ToUpper() == "C" || record20.Substring(226, 1).ToUpper() == "T")
                {
                    // When a country code at 230 and check digits at 232 are both present, the
                    // IBAN is formed by prefixing them to the 23-character national part.
                    // Otherwise the check digits are computed for "IT".
                    if (record20.Substring(230, 2) != "00" && record20.Substring(230, 2) != "  " && record20.Substring(232, 2) != "  ")
                    {
                        iban = record20.Substring(230, 2) + record20.Substring(232, 2) + record20.Substring(203, 1) + record20.Substring(204, 5) + record20.Substring(209, 5) + record20.Substring(214, 12);

                    }
                    else
                    {
                        // This is the IBAN mod-97 check. The national part plus "IT00" is turned
                        // into digits, with each character replaced by its index in this alphabet:
                        // 0-9 stay as they are and A-Z become 10-35, so "IT00" becomes "182900". A
                        // character outside the alphabet, such as a space or a lowercase letter,
                        // gives -1, and the '-' later makes Convert.ToInt32 throw.
                        string caratteri = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                        int c_code;
                        String a_code, sum_code;
                        a_code = string.Empty;
                        String mod_97 = record20.Substring(203, 23) + "IT00";
                        for (c_code = 0; c_code < mod_97.Length; c_code++)
                        {
                            a_code = a_code + caratteri.IndexOf(mod_97.Substring(c_code, 1));
                        }
                        int con97;
                        int cont_97 = 97;
                        sum_code = string.Empty;
                        // The remainder is found one digit at a time. A digit is appended, and
                        // once the running number reaches 97 it is replaced by its remainder. The
                        // running value therefore never exceeds three digits, which keeps the long
                        // digit string from overflowing an int, and the value left over is below
                        // 97.
                        for (con97 = 0; con97 < a_code.Length; con97++)
                        {
                            sum_code = sum_code + a_code.Substring(con97, 1);
                            if (Convert.ToInt32(sum_code) < cont_97)
                            {
                                continue;
                            }
                            sum_code = (Convert.ToInt32(sum_code) % cont_97).ToString();
                        }
                        // The check digits are 98 minus the remainder, which gives 1 to 98.
                        // Prefixing "0" and keeping the last two characters pads them to two
                        // digits: a remainder of 91 gives 7, then "07"; a result of 45 gives
                        // "045", then "45".
                        a_code = (98 - Convert.ToInt32(sum_code)).ToString();
                        a_code = "0" + a_code;
                        a_code = a_code.Substring(a_code.Length - 2, 1) + a_code.Substring(a_code.Length - 1, 1);
                        iban = "IT" + a_code + record20.Substring(203, 1) + record20.Substring(204, 5) + record20.Substring(209, 5) + record20.Substring(214, 12);
                    }
                    // The IBAN is written only if CC is still "1". The bank coordinate check above
                    // may have reset it to "0".
                    if (acroFields.GetField("CC") == "1")
                        acroFields.SetField("iban", iban);
                }
                String logo_azi;
                // The logo is looked up in the company folder named after record10 characters
                // 2-11. If present, it is drawn at absolute position (39, 369) over the content of
                // page 4.
                logo_azi = VariabiliGlobali.Globals.dove_cig_sm + "\\cig_azi_" + record10.Substring(2, 10) + "\\LOGO_AZI.JPG";
                if (File.Exists(logo_azi))
                {
                    Image logo = Image.GetInstance(logo_azi);
                    logo.SetAbsolutePosition(39, 369);
                    PdfContentByte cb1 = pdfStamper.GetOverContent(4);
                    float[] positions1 = acroFields.GetFieldPositions("logo");
                    cb1.AddImage(logo);
                }


                // Pages 2, 3 and 4 each get an 8-point footer at (20, 10): the 16-character code
                // followed by "/" and the page number. Only the base font is taken from ffont. Its
                // size, underline and colour are not passed to the content bytes. The template
                // must have at least four pages.
                String prog_fie;
                prog_fie = record20.Substring(146, 16) + "/2";
                Font ffont = FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.UNDERLINE, new iTextSharp.text.BaseColor(0, 0, 255));
                PdfContentByte cb = pdfStamper.GetOverContent(2);
                cb.BeginText();
                cb.SetFontAndSize(ffont.BaseFont, 8);
                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, prog_fie, 20, 10, 0);
                cb.EndText();

                prog_fie = record20.Substring(146, 16) + "/3";
                PdfContentByte cb2 = pdfStamper.GetOverContent(3);
                cb2.BeginText();
                cb2.SetFontAndSize(ffont.BaseFont, 8);
                cb2.ShowTextAligned(PdfContentByte.ALIGN_LEFT, prog_fie, 20, 10, 0);
                cb2.EndText();

                prog_fie = record20.Substring(146, 16) + "/4";
                PdfContentByte cb3 = pdfStamper.GetOverContent(4);
                cb3.BeginText();
                cb3.SetFontAndSize(ffont.BaseFont, 8);
                cb3.ShowTextAligned(PdfContentByte.ALIGN_LEFT, prog_fie, 20, 10, 0);
                cb3.EndText();
                // record30 is optional. When blocco_tfr is "S", the four TFR fields are not
                // filled, and a message is shown only if a period is present (offset 14-21 neither
                // zeros nor blanks). Amounts are 6 integer digits plus 2 decimals, so "001234" +
                // "56" becomes "1234,56".
                if (record30.Length > 0)
                {
                    if (blocco_tfr != "S")
                    {
                        acroFields.SetField("F_dal", record30.Substring(14, 2) + "/" + record30.Substring(12, 2) + "/" + record30.Substring(8, 4));
                        acroFields.SetField("F_al", record30.Substring(22, 2) + "/" + record30.Substring(20, 2) + "/" + record30.Substring(16, 4));
                        acroFields.SetField("F_lordo", Convert.ToInt32(record30.Substring(24, 6)).ToString() + "," + record30.Substring(30, 2));
                        acroFields.SetField("F_irpef", Convert.ToInt32(record30.Substring(32, 6)).ToString() + "," + record30.Substring(38, 2));
                    }
                    else
                    {
                        if (record30.Substring(14, 8) != "00000000" && record30.Substring(14, 8) != "        ")
                        {
                            risp = MessageBox.Show("TFR non piu'ammesso : Msg.INPS n.2800 del 23/06/2016");
                        }
                    }
                    // A failed number conversion in the deduction text is caught here. It only
                    // shows a message, and the remaining fields are still filled.
                    try
                    {
                        if (record30.Substring(79, 1).ToUpper() == "I" || record30.Substring(79, 1).ToUpper() == "N")
                        {
                            acroFields.SetField("ev_tratt", "Trattenute varie " + record30.Substring(64, 7) + " €." + Convert.ToInt32(record30.Substring(71, 6)) + "," + record30.Substring(77, 2));
                            acroFields.SetFieldProperty("ev_tratt", "flags", 4, null);
                        }
                        if (record30.Substring(95, 1).ToUpper() == "I" || record30.Substring(95, 1).ToUpper() == "N")
                        {
                            acroFields.SetField("ev_tratt", "Trattenute varie " + record30.Substring(64, 7) + " €." + Convert.ToInt32(record30.Substring(71, 6))
                                + "," + record30.Substring(77, 2) + " " + record30.Substring(80, 7)
                                + " " + Convert.ToInt32(record30.Substring(87, 6)) + "," + record30.Substring(93, 2)
                                );
                            acroFields.SetFieldProperty("ev_tratt", "flags", 4, null);
                        }
                    }
                    catch
                    {
                        MessageBox.Show(textBox1.Text + " : Trattenute varie errate nel record 30");
                    }


                }
                monthIndex = -1;

                // prog_mc monthly records are read from index 1. The form has six rows, so records
                // 1-6 fill "…1" to "…6". Each record beyond the sixth raises its own message and
                // fills nothing.
                for (int cont2 = 1; cont2 <= prog_mc; cont2++)
                {
                    monthIndex++;
                    if (cont2 < 7)
                    {
                        // The six 4-digit HHMM values at 18, 23, …, 43 are added as plain
                        // integers, and Z shows the total divided by 100. For example, 0800 + 0400
                        // = 1200 gives 12.00. "N2" uses the current culture's decimal separator.
                        totore[cont2] = Convert.ToInt32(records40[cont2].Substring(18, 4)) +
                                Convert.ToInt32(records40[cont2].Substring(23, 4)) +
                                Convert.ToInt32(records40[cont2].Substring(28, 4)) +
                                Convert.ToInt32(records40[cont2].Substring(33, 4)) +
                                Convert.ToInt32(records40[cont2].Substring(38, 4)) +
                                Convert.ToInt32(records40[cont2].Substring(43, 4));
                        // Each monthly record holds six 5-character slots: 4 digits of HHMM
                        // followed by a flag character. A flag of '0' or blank becomes N, '1'
                        // becomes S, and any other character passes through unchanged. Slot k
                        // (0-5) of month m goes to check box C_s/n_(m + 6k), so month 2, slot 3
                        // maps to C_s/n_20.
                        acroFields.SetField("DA" + cont2, records40[cont2].Substring(10, 4));
                        acroFields.SetField("DM_" + cont2, records40[cont2].Substring(14, 2));
                        acroFields.SetField("DT_" + cont2, records40[cont2].Substring(16, 1));
                        flagValue = records40[cont2].Substring(17, 1);
                        if (flagValue == "0" | flagValue == " ") flagValue = "N";
                        if (flagValue == "1") flagValue = "S";
                        acroFields.SetField("C_s/n_" + cont2, flagValue);
                        acroFields.SetField("A" + cont2, records40[cont2].Substring(18, 2) + "," + records40[cont2].Substring(20, 2));
                        flagValue = records40[cont2].Substring(22, 1);
                        if (flagValue == "0" | flagValue == " ") flagValue = "N";
                        if (flagValue == "1") flagValue = "S";
                        acroFields.SetField("C_s/n_" + (cont2 + 6), flagValue);
                        acroFields.SetField("B" + cont2, records40[cont2].Substring(23, 2) + "," + records40[cont2].Substring(25, 2));
                        flagValue = records40[cont2].Substring(27, 1);
                        if (flagValue == "0" | flagValue == " ") flagValue = "N";
                        if (flagValue == "1") flagValue = "S";
                        acroFields.SetField("C_s/n_" + (cont2 + 12), flagValue);
                        acroFields.SetField("C" + cont2, records40[cont2].Substring(28, 2) + "," + records40[cont2].Substring(30, 2));
                        flagValue = records40[cont2].Substring(32, 1);
                        if (flagValue == "0" | flagValue == " ") flagValue = "N";
                        if (flagValue == "1") flagValue = "S";
                        acroFields.SetField("C_s/n_" + (cont2 + 18), flagValue);
                        acroFields.SetField("D" + cont2, records40[cont2].Substring(33, 2) + "," + records40[cont2].Substring(35, 2));
                        flagValue = records40[cont2].Substring(37, 1);
                        if (flagValue == "0" | flagValue == " ") flagValue = "N";
                        if (flagValue == "1") flagValue = "S";
                        acroFields.SetField("C_s/n_" + (cont2 + 24), flagValue);
                        acroFields.SetField("E" + cont2, records40[cont2].Substring(38, 2) + "," + records40[cont2].Substring(40, 2));
                        flagValue = records40[cont2].Substring(42, 1);
                        if (flagValue == "0" | flagValue == " ") flagValue = "N";
                        if (flagValue == "1") flagValue = "S";
                        acroFields.SetField("C_s/n_" + (cont2 + 30), flagValue);
                        acroFields.SetField("F" + cont2, records40[cont2].Substring(43, 2) + "," + records40[cont2].Substring(45, 2));
                        acroFields.SetField("Z" + cont2, (Convert.ToDecimal(totore[cont2]) / 100).ToString("N2"));
                        // Converting the integer part drops leading zeros, so "012" + "50" shows
                        // "12,50".
                        acroFields.SetField("DCAL" + cont2, Convert.ToInt32(records40[cont2].Substring(47, 3)) + "," + records40[cont2].Substring(50, 2));
                        acroFields.SetField("DAZ" + cont2, Convert.ToInt32(records40[cont2].Substring(52, 2)) + "," + records40[cont2].Substring(54, 2));
                        acroFields.SetField("TRA" + cont2, Convert.ToInt32(records40[cont2].Substring(83, 5)) + "," + records40[cont2].Substring(88, 2));

                        // "S" at 141 selects option "2" of the radio group rb1 for this month, and
                        // anything else selects "1".
                        if (records40[cont2].Substring(141, 1).ToUpper() == "S")
                        {
                            acroFields.SetField("rb1." + cont2, "2");
                        }
                        else
                        {
                            acroFields.SetField("rb1." + cont2, "1");
                        }
                        acroFields.SetFieldProperty("inf  1." + cont2, "flags", 4, null);
                        acroFields.SetField("inf  1." + cont2, records40[cont2].Substring(115, 2));
                        acroFields.SetField("DETR" + cont2, Convert.ToInt32(records40[cont2].Substring(101, 6)) + "," + records40[cont2].Substring(107, 2));
                        // The household count is 1 plus the 2-digit number at 56 plus the single
                        // digits at 58 and 59: "02", "1", "0" gives 4. When the 7-digit amount at
                        // 60 is zero, the count written here is replaced by "-" on the next lines.
                        num_comp = 1 + Convert.ToInt32(records40[cont2].Substring(56, 2)) + Convert.ToInt32(records40[cont2].Substring(58, 1)) + Convert.ToInt32(records40[cont2].Substring(59, 1));
                        acroFields.SetField("COMP" + cont2, num_comp.ToString());
                        acroFields.SetField("ANF" + cont2, Convert.ToInt32(records40[cont2].Substring(60, 5)) + "," + records40[cont2].Substring(65, 2));
                        if (Convert.ToInt32(records40[cont2].Substring(60, 7)) == 0) acroFields.SetField("COMP" + cont2, "-");
                        // S maps to "20", N to "00", and any other character c to c + "0".
                        string vd = records40[cont2].Substring(110, 1);
                        if (records40[cont2].Substring(110, 1).ToUpper() == "S")
                        {
                            vd = "2";
                        }
                        if (records40[cont2].Substring(110, 1).ToUpper() == "N")
                        {
                            vd = "0";
                        }
                        acroFields.SetField("PERC" + cont2, vd + "0");
                    }
                    else
                    {
                        MessageBox.Show(textBox1.Text + " : Numero Mens.Corr. superiore a 6");
                    }
                }
                // record50 holds up to four periods, in blocks 57 characters apart (YYYYMM at 24,
                // 81, 138, 195). A block whose YYYYMM is "000000" is skipped. Dates are shown as
                // DD/MM, built from MMDD. The amount fields continue as TRA7 to TRA10, since the
                // monthly rows use TRA1 to TRA6.
                if (record50.Length > 0)
                {
                    if (record50.Substring(24, 6) != "000000")
                    {
                        acroFields.SetField("E_ANNO_1", record50.Substring(24, 4));
                        acroFields.SetField("E_MESE_1", record50.Substring(28, 2));
                        acroFields.SetField("E_dal_1", record50.Substring(14, 2) + "/" + record50.Substring(12, 2));
                        acroFields.SetField("E_al_1", record50.Substring(22, 2) + "/" + record50.Substring(20, 2));
                        acroFields.SetField("PER1", Convert.ToInt32(record50.Substring(30, 4)).ToString() + "," + record50.Substring(34, 2));
                        acroFields.SetField("CIG1", Convert.ToInt32(record50.Substring(37, 2)).ToString() + "," + record50.Substring(39, 2));
                        acroFields.SetField("OR1", Convert.ToInt32(record50.Substring(41, 2)).ToString() + "," + record50.Substring(43, 2));
                        acroFields.SetField("TRA7", Convert.ToInt32(record50.Substring(53, 6)).ToString() + "," + record50.Substring(59, 2));
                    }
                    if (record50.Substring(81, 6) != "000000")
                    {
                        acroFields.SetField("E_ANNO_2", record50.Substring(81, 4));
                        acroFields.SetField("E_MESE_2", record50.Substring(85, 2));
                        acroFields.SetField("E_dal_2", record50.Substring(71, 2) + "/" + record50.Substring(69, 2));
                        acroFields.SetField("E_al_2", record50.Substring(79, 2) + "/" + record50.Substring(77, 2));
                        acroFields.SetField("PER2", Convert.ToInt32(record50.Substring(87, 4)).ToString() + "," + record50.Substring(91, 2));
                        acroFields.SetField("CIG2", Convert.ToInt32(record50.Substring(94, 2)).ToString() + "," + record50.Substring(96, 2));
                        acroFields.SetField("ORA2", Convert.ToInt32(record50.Substring(98, 2)).ToString() + "," + record50.Substring(100, 2));
                        acroFields.SetField("TRA8", Convert.ToInt32(record50.Substring(110, 6)).ToString() + "," + record50.Substring(116, 2));
                    }
                    if (record50.Substring(138, 6) != "000000")
                    {
                        acroFields.SetField("E_ANNO_3", record50.Substring(138, 4));
                        acroFields.SetField("E_MESE_3", record50.Substring(142, 2));
                        acroFields.SetField("E_dal_3", record50.Substring(128, 2) + "/" + record50.Substring(126, 2));
                        acroFields.SetField("E_al_3", record50.Substring(136, 2) + "/" + record50.Substring(134, 2));
                        acroFields.SetField("PER3", Convert.ToInt32(record50.Substring(144, 4)).ToString() + "," + record50.Substring(148, 2));
                        acroFields.SetField("CIG3", Convert.ToInt32(record50.Substring(151, 2)).ToString() + "," + record50.Substring(153, 2));
                        acroFields.SetField("ORA3", Convert.ToInt32(record50.Substring(155, 2)).ToString() + "," + record50.Substring(157, 2));
                        acroFields.SetField("TRA9", Convert.ToInt32(record50.Substring(167, 6)).ToString() + "," + record50.Substring(173, 2));
                    }
                    if (record50.Substring(195, 6) != "000000")
                    {
                        acroFields.SetField("E_ANNO_4", record50.Substring(195, 4));
                        acroFields.SetField("E_MESE_4", record50.Substring(199, 2));
                        acroFields.SetField("E_dal_4", record50.Substring(185, 2) + "/" + record50.Substring(183, 2));
                        acroFields.SetField("E_al_4", record50.Substring(193, 2) + "/" + record50.Substring(191, 2));
                        acroFields.SetField("PER4", Convert.ToInt32(record50.Substring(201, 4)).ToString() + "," + record50.Substring(205, 2));
                        acroFields.SetField("CIG4", Convert.ToInt32(record50.Substring(208, 2)).ToString() + "," + record50.Substring(210, 2));
                        acroFields.SetField("ORA4", Convert.ToInt32(record50.Substring(212, 2)).ToString() + "," + record50.Substring(214, 2));
                        acroFields.SetField("TRA10", Convert.ToInt32(record50.Substring(224, 6)).ToString() + "," + record50.Substring(230, 2));
                    }


                }
                // Closing the stamper writes the filled document to pdfOutput. It is reached only
                // when every step above succeeded.
                pdfStamper.Close();
            }
            finally
            {
                // anche quando un campo non si compila il file e il modulo non restano aperti
                pdfOutput.Close();
                pdfReader.Close();
            }

        }
        /// <summary>
        /// Sets pdf_folder for riempi_pdf. The company folder CIG_AZI_&lt;record10 2-11&gt; is
        /// created first. Inside it goes a run folder &lt;record10 127-134&gt;_&lt;record10
        /// 135-142&gt;_&lt;record90 2-5&gt;_&lt;prog&gt;, for example …_0 for the first run.
        /// </summary>
        public void gest_folder()
        {
            pdf_folder = VariabiliGlobali.Globals.dove_cig_sm + "\\CIG_AZI_" + record10.Substring(2, 10);
            if (System.IO.Directory.Exists(pdf_folder) == false)
            {
                System.IO.Directory.CreateDirectory(pdf_folder);
            }

            prog = 0;
            // prog starts at 0 on every call, so the _0 folder is always checked first.
            pdf_folder = VariabiliGlobali.Globals.dove_cig_sm + "\\CIG_AZI_" + record10.Substring(2, 10) + "\\" + record10.Substring(127, 8) + "_" + record10.Substring(135, 8) + "_" + record90.Substring(2, 4) + "_" + prog.ToString().Trim();
            if (System.IO.Directory.Exists(pdf_folder) == false)
            {
                System.IO.Directory.CreateDirectory(pdf_folder);
            }
            else
            {
                // The loop ends when ris_ser is 1. A folder with no PDFs is reused as it is. If it
                // holds PDFs, the user is asked what to do: Yes deletes the PDFs and reuses the
                // folder. No moves to the next prog. A newly created folder ends the loop, while
                // one that already exists goes round again and is checked for PDFs. Cancel ends
                // the whole process with exit code 0.
                int ris_ser = 0;
                while (ris_ser != 1)
                {
                    string[] files = System.IO.Directory.GetFiles(pdf_folder, "*.pdf");
                    int conta = files.GetLength(0);
                    if (conta > 0)
                    {
                        risp = MessageBox.Show("File gia' presenti:" + pdf_folder + " Sovrascrivere?", "Attenzione !", yesNoButtons2);
                        if (risp.ToString() == "Yes")
                        {
                            foreach (string file in System.IO.Directory.GetFiles(pdf_folder, "*.pdf"))
                            {
                                System.IO.File.Delete(file);
                            }
                        }
                        // ris_ser is set to 1 before the No check, so a Yes answer, or any other
                        // result, ends the loop. Only the No branch can set it back to 0.
                        ris_ser = 1;
                        if (risp.ToString() == "No")
                        {
                            prog = prog + 1;
                            ris_ser = 0;
                            pdf_folder = VariabiliGlobali.Globals.dove_cig_sm + "\\CIG_AZI_" + record10.Substring(2, 10) + "\\" + record10.Substring(127, 8) + "_" + record10.Substring(135, 8) + "_" + record90.Substring(2, 4) + "_" + prog.ToString().Trim();
                            if (System.IO.Directory.Exists(pdf_folder) == false)
                            {
                                System.IO.Directory.CreateDirectory(pdf_folder);
                                ris_ser = 1;
                            }
                        }
                        if (risp.ToString() == "Cancel")
                        {
                            ris_ser = 1;
                            System.Environment.Exit(0);
                        }
                    }
                    else ris_ser = 1;
                }



            }
        }
    }
}

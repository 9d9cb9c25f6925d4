/*
 * Menu handlers on the main form change the title and which buttons are visible, and open the
 * other dialogs. For PDF-to-CIG conversion, the menu handler sets tipo_file to "pdf", and button3
 * then repeatedly asks for a folder. It checks the first PDF's form fields and the company number,
 * then calls crea_sm_da_pdf and shows the result in Form7. VariabiliGlobali.Globals.ciclo is the
 * shared flag: "9" after a dialog exits the program, and "0" ends the folder loop.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using iTextSharp.text.pdf;

namespace sm_cig_pdf
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		private void creaPdfDaFileCIGToolStripMenuItem_Click(object sender, EventArgs e)
		{
			
			ActiveForm.Text = "Creazione SR41.pdf da file CIG";
			button1.Visible = true;
			button3.Visible = false;
			button4.Visible = false;
		}

		/// <summary>
		/// Form7 is shown only if building it left the shared flag at something other than "9".
		/// </summary>
		private void controlloFileCIGToolStripMenuItem_Click(object sender, EventArgs e)
		{
			VariabiliGlobali.Globals.ciclo = "0";
			Form f = new Form7("");
			if (VariabiliGlobali.Globals.ciclo != "9") { f.ShowDialog(); }
		}

		private void creaFileCIToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Form f = new Form8("");
			f.ShowDialog();
		}

		/// <summary>
		/// Shows Form2 modally and exits if that dialog set the flag to "9"; otherwise only button3
		/// remains visible.
		/// </summary>
		private void creaFileCIGDaPdfToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ActiveForm.Text ="Creazione file CIG da SR41 in formato PDF ";
			label4.Visible = true;
			label4.Text =" ATTENZIONE: FUNZIONE ATTUALMENTE LIMITATA ALLA VERSIONE DEL MOD.SR41 PUBBLICATA IN DATA 23 GIUGNO 2009   !";
			VariabiliGlobali.Globals.ciclo = "1";
			tipo_file = "pdf";
			Form d = new Form2();
			ActiveForm.Activate();
			d.ShowDialog();
			d.Focus();
			if ( VariabiliGlobali.Globals.ciclo == "9" )
			{
				Environment.Exit(0);	
			}	
			button3.Visible = true;
			button3.Text = "Seleziona cartella contenente SR41 formato pdf";
			button1.Visible = false;
			button4.Visible = false;
		}

		private void button3_Click(object sender, EventArgs e)
		{
			label4.Visible = false;
			VariabiliGlobali.Globals.ciclo = "1";
			while(VariabiliGlobali.Globals.ciclo != "0" )
			{
				folderBrowserDialog1.Description = "Selezionare la cartella contenente SR41 in formato pdf";
				folderBrowserDialog1.SelectedPath = VariabiliGlobali.Globals.dove_cig_sm;
				folderBrowserDialog1.ShowNewFolderButton = false;
				risp = folderBrowserDialog1.ShowDialog();
				// Cancelling the folder dialog ends the whole program, not just this step.
				if(risp.ToString() == "Cancel")
				{
					Environment.Exit(0);
				}
				string percorso = folderBrowserDialog1.SelectedPath;
				
				int vfile=0;
				if (tipo_file == "pdf")
				{
					foreach (var item in Directory.GetFiles(percorso,"*.pdf"))
					{
						vfile++;
					}
					if ( vfile == 0 )
					{
						MessageBox.Show("La cartella selezionata non contiene pdf !");
						continue;
					}
					string [] f = Directory.GetFiles(percorso,"*.pdf");
					// Only the first PDF returned by GetFiles is examined, and pdfReader keeps it
					// for later use.
					pdfReader = new PdfReader(f[0]);
					iTextSharp.text.pdf.AcroFields af = pdfReader.AcroFields;
					int _NumeroCampi = pdfReader.AcroFields.Fields.Count;
					// A field count of 243 gives "0", 244 gives "2", and any other count gives
					// "1"; the next check rejects counts outside 243, 244 and 271 to 273.
					if (_NumeroCampi == 243 ) { tipo_pdf = "0"; }
					else { tipo_pdf = "1"; }
					if (_NumeroCampi == 244 ) { tipo_pdf = "2"; }
					if ( _NumeroCampi != 271 && _NumeroCampi != 272 && _NumeroCampi != 273 && _NumeroCampi !=243 && _NumeroCampi != 244)
					{
						MessageBox.Show("Il file non è corretto: Discordanza numero campi");
						continue;
					}
					else
					{
						VariabiliGlobali.Globals.ciclo ="1";
						Form d = new Form6("0000000000");
						ActiveForm.Activate();
						d.ShowDialog();
						d.Focus();
						// As with the other dialogs, the flag set to "9" by Form6 ends the
						// program.
						if ( VariabiliGlobali.Globals.ciclo == "9" )
						{
							Environment.Exit(0);	
						}
						var key = pdfReader.AcroFields.Fields.Keys;
						string[] keys = new string[273];
						key.CopyTo(keys,0);
							
						// The "MATRICOLA AZ" field must appear at one of key positions 46 to 49 in
						// the field order.
						if (keys[47] != "MATRICOLA AZ" && keys[46] != "MATRICOLA AZ" 
							&& keys[49] != "MATRICOLA AZ" && keys[48] != "MATRICOLA AZ")
						{
						MessageBox.Show("Il file non è corretto:Errata sequenza campi");
						continue;
						}
							
						string _Matricola = af.GetField("MATRICOLA AZ").ToString();
						// The number must equal the company selected in the globals before the
						// length and digit checks run.
						if ( _Matricola != VariabiliGlobali.Globals.matazi)
						{
							MessageBox.Show("Matricola supporto diversa azienda selezionata !");
							continue;
						}
						string v2 = af.GetField("dataversione").ToString();
						string v3 = af.GetField("nomefile").ToString();
						if ( _Matricola.Trim().Length < 10 )
						{ 
							MessageBox.Show("Mat.azi vuota o incompleta!");
							continue;
						}
						if (!IsNumeric(_Matricola))
						{
							MessageBox.Show("Mat.azi non numerica!");
							continue;
						}

						char[] _Matclau = new char[10];
						_Matricola.CopyTo(0,_Matclau,0,10);
						int _Somma1,_Somma2;
						// Check digits: the last digit of d0+d2+d4+d6 must equal d8, and the last
						// digit of d1+d3+d5+d7 must equal d9. For example, "1234567860" gives odd
						// sum 16 → 6 and even sum 20 → 0, so it passes.
						_Somma1 = Convert.ToInt32(_Matclau[0].ToString()) + Convert.ToInt32(_Matclau[2].ToString()) + Convert.ToInt16(_Matclau[4].ToString()) + Convert.ToInt16(_Matclau[6].ToString());
						string _Controdispari = _Somma1.ToString().Substring(_Somma1.ToString().Length - 1,1);
						_Somma2 = Convert.ToInt32(_Matclau[1].ToString()) + Convert.ToInt32(_Matclau[3].ToString()) + Convert.ToInt16(_Matclau[5].ToString()) + Convert.ToInt16(_Matclau[7].ToString());      
						string _Contropari = _Somma2.ToString().Substring(_Somma2.ToString().Length - 1,1);	
									
						if ( _Controdispari !=_Matclau[8].ToString() )
						{
							MessageBox.Show("Controcodice dispari errato");
							continue;
						}
						if ( _Contropari != _Matclau[9].ToString() )
						{
							MessageBox.Show("Controcodice pari errato");
							continue;
						}
						// Setting the flag to "0" ends the loop, and the folder that passed is
						// saved for crea_sm_da_pdf.
						VariabiliGlobali.Globals.ciclo = "0";
						VariabiliGlobali.Globals.pathfile = folderBrowserDialog1.SelectedPath;
					}
				}
			}
			VariabiliGlobali.Globals.ciclo="1";
			if (VariabiliGlobali.Globals.ciclo != "9" )
			{
				crea_sm_da_pdf(VariabiliGlobali.Globals.pathfile,VariabiliGlobali.Globals.pathper);
				
				// num_lav is read after crea_sm_da_pdf; zero means no workers were written. The
				// success message and Form7's path are built from fixed substrings of pathper and
				// app_pathper.
				if ( num_lav > 0 )
				{ 
					MessageBox.Show("Creazione file CIG eseguita regolarmente:" + VariabiliGlobali.Globals.pathper.Substring(0,53) + "\\ SR41__" + app_pathper.Substring(18,10) + "_" + app_pathper.Substring(33,2) + "_" + app_pathper.Substring(29,4) + ".TXT");
					Form f = new Form7(VariabiliGlobali.Globals.pathper.Substring(0,53) + "\\SR41__" + app_pathper.Substring(18,10) + "_" + app_pathper.Substring(33,2) + "_" + app_pathper.Substring(29,4) + ".TXT");
					f.ShowDialog();
				}
				else
				{
					MessageBox.Show ("Errore: Nessun lavoratore inserito nel file cig!");
				}
			}
		}
	}
}

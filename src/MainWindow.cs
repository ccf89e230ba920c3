/*
 * Reads invoice rows from the first sheet of an Excel workbook through COM automation and lets the
 * user pick one invoice in a combo box. That row's values fill `<<HEADER>>` tags in an RTF
 * template to produce the invoice file. Word automation turns that file into a PDF, and
 * Thunderbird or Outlook is started with a new message carrying the PDF plus a subject and body
 * taken from tagged text files. All handlers share the header list, the row list, the column
 * indices found in the header row and the selected row index. The workbook must be read before a
 * row is chosen, and the RTF must exist before the PDF step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Documents;
using QUOTE2021;
using System.Windows.Controls;
using Paragraph = System.Windows.Documents.Paragraph;
using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace Fatture
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Program root: the base directory cut just after the backslash that starts "\bin", e.g.
        /// "X:\App\bin\Debug\" gives "X:\App\". If no "\bin" is found, LastIndexOf returns -1 and
        /// the root becomes the empty string.
        /// </summary>
        private string m_dir;
        public string fileListaValoriXAML = string.Empty;

        /// <summary>
        /// Header row of the sheet: each header cell's text becomes the tag name
        /// `&lt;&lt;TEXT&gt;&gt;` in every template.
        /// </summary>
        public DataBase campi = null;
        /// <summary>
        /// Every sheet row read, header row included at index 0, each holding one text per header
        /// column.
        /// </summary>
        public List<DataBase> data = null;
        /// <summary>
        /// Count of header cells read, set by GetExcelData.
        /// </summary>
        public int numeroCampi = 0;

        public string m_RagioneSocialeFornitore;
        public string m_Email;
        public string m_FileFatturaPdf;

        /// <summary>
        /// Zero-based column positions of the four required headers, or -1 while a header is
        /// missing; they index into each row's value list.
        /// </summary>
        public int iData = -1;
        public int iNumeroFattura = -1;
        public int iRagioneSocialeFornitore = -1;
        public int iEmail = -1;

        public string m_BodyEmail;
        public string m_BodyEmailTemp;
        public string m_FileFattureDatabase;
        public string m_SoggettoEmail;

        /// <summary>
        /// Index into data, not into the combo box: combo entry 0 is data row 1, because row 0 is
        /// the header.
        /// </summary>
        public int indiceNumeroFattura = 0;

        /// <summary>
        /// Excel COM objects that are live only during one GetExcelData call and are released
        /// before it returns.
        /// </summary>
        private static Excel.Workbook MyBook = null;
        private static Excel.Application MyApp = null;
        private static Excel.Worksheet MySheet = null;

        /// <summary>
        /// Current year as text, used for the default folders and workbook name and as a fallback
        /// invoice year.
        /// </summary>
        public string Anno
        {
            get; set;
        }

        public int Mese
        {
            get; set;
        }

        public int Giorno
        {
            get; set;
        }

        public int SelectedIndex
        {
            get; set;
        }

        public int ultimo
        {
            get; set;
        }

        public double totaleFatture
        {
            get; set;
        }

        public int idDaEliminare
        {
            get; set;
        }

        public List<string> tipoList
        {
            get; set;
        }

        public List<string> faseList
        {
            get; set;
        }

        public List<string> nomiList
        {
            get; set;
        }

        public MainWindow()
        {
            // Form_Load must run after m_dir is set, because every path it builds starts from
            // m_dir.
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            m_dir = baseDir.Substring(0, baseDir.LastIndexOf("\\bin") + 1);
            this.Form_Load();
        }

        public void Form_Load()
        {
            // Anno is set first because the invoice folder and the workbook name both include it.
            Anno = DateTime.Now.Year.ToString();
            if (!File.Exists(m_dir + "FILES\\"))
            {
                Directory.CreateDirectory(m_dir + "FILES\\");
            }
            if (!File.Exists(m_dir + "FATTURE " + Anno + "\\"))
            {
                Directory.CreateDirectory(m_dir + "FATTURE " + Anno + "\\");
            }
            // Fixed support files: the body and subject templates, and a temporary body file that
            // Thunderbird reads.
            m_BodyEmail = m_dir + "FILES\\BODY_EMAIL.txt";
            m_BodyEmailTemp = m_dir + "FILES\\BODY_EMAIL_TEMP.txt";
            m_SoggettoEmail = m_dir + "FILES\\SOGGETTO_EMAIL.txt";
            // Default workbook is FILES\Fatture followed by the current year and ".xlsx";
            // GetExcelData opens it without asking unless this path is empty.
            m_FileFattureDatabase = m_dir + "FILES\\Fatture" + Anno + ".xlsx";
            campi = new DataBase();
            data = new List<DataBase>();
            Title = "Fatture " + Anno;

            iData = -1;
            iNumeroFattura = -1;
            iRagioneSocialeFornitore = -1;
            iEmail = -1;
        }

        /// <summary>
        /// Shows a file dialog in the FILES folder with the current workbook name filled in, and
        /// returns the first selected path or an empty string on cancel.
        /// </summary>
        public string GetFileFattureDatabase()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Xlsx Files (.xlsx)|*.xlsx|Xls Files (.xls)|*.xls|All Files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.InitialDirectory = m_dir + "FILES\\";
            dlg.FileName = m_FileFattureDatabase.Substring(m_FileFattureDatabase.LastIndexOf("\\") + 1);
            dlg.Multiselect = true;
            if (dlg.ShowDialog() == true)
            {
                return dlg.FileName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens the workbook invisibly and reads the header row into campi, recording where the
        /// four required headers sit. It then reads rows from row 1 downward until column A is
        /// blank, filling the combo with each data row's invoice number. It returns a new list,
        /// which the caller stores in data.
        /// </summary>
        public List<DataBase> GetExcelData()
        {
            data.Clear();
            // Clearing the combo sets its selection to -1 and raises SelectionChanged while data
            // is still the old list.
            cbFattura.Items.Clear();
            string m_file = m_FileFattureDatabase;
            if (string.IsNullOrEmpty(m_FileFattureDatabase))
            {
                m_file = m_FileFattureDatabase = GetFileFattureDatabase();
            }
            // A cancelled dialog gives an empty path, and the cleared list is returned.
            if (string.IsNullOrEmpty(m_file))
            {
                return data;
            }
            List<DataBase> t = new List<DataBase>();
            if (!File.Exists(m_file))
            {
                return t;
            }
            MyApp = new Excel.Application();
            MyApp.Visible = false;
            MyBook = MyApp.Workbooks.Open(m_file);
            MySheet = (Excel.Worksheet)MyBook.Sheets[1];
            int lastRow = 0;
            bool first = true;
            campi.vet = new List<string>();
            iData = -1;
            iNumeroFattura = -1;
            iRagioneSocialeFornitore = -1;
            iEmail = -1;
            int colonnaScorri;
            // Header cells are read left to right until the first blank one, up to 500 columns; a
            // header after a blank cell is never seen.
            for (colonnaScorri = 0; colonnaScorri < 500; colonnaScorri++)
            {
                // Text is the cell's displayed text, so dates and numbers arrive formatted as they
                // appear in Excel.
                string element = MySheet.Cells[1, colonnaScorri + 1].Text;
                if (string.IsNullOrEmpty(element))
                {
                    break;
                }
                campi.vet.Add(element);
                if (element == "NUMEROFATTURA")
                {
                    iNumeroFattura = colonnaScorri;
                }
                if (element == "RAGIONESOCIALEFORNITORE")
                {
                    iRagioneSocialeFornitore = colonnaScorri;
                }
                if (element == "DATA")
                {
                    iData = colonnaScorri;
                }
                if (element == "EMAIL")
                {
                    iEmail = colonnaScorri;
                }
            }
            // A missing header only raises a warning; reading goes on, and its index stays -1 for
            // the handlers to check.
            if (iData == -1)
            {
                MessageBox.Show("Manca il campo DATA");
            }
            if (iNumeroFattura == -1)
            {
                MessageBox.Show("Manca il campo NUMEROFATTURA");
            }
            if (iRagioneSocialeFornitore == -1)
            {
                MessageBox.Show("Manca il campo RAGIONESOCIALEFORNITORE");
            }
            if (iEmail == -1)
            {
                MessageBox.Show("Manca il campo EMAIL");
            }
            // After the loop the counter equals the number of header cells read, e.g. 6 headers in
            // A to F give 6.
            numeroCampi = colonnaScorri;
            while (true)
            {
                // excell prima riga
                lastRow++;
                // Row 1, the header, is read like any other row and becomes t[0]; the first blank
                // cell in column A ends the table even if rows below it hold data.
                if (MySheet.Cells[lastRow, 1].Text == string.Empty)
                {
                    break;
                }
                else
                {
                    DataBase d = new DataBase();
                    d.vet = new List<string>();
                    // Each row is cut to the header width, so vet[j] always lines up with
                    // campi.vet[j].
                    for (int j = 0; j < campi.vet.Count; j++)
                    {
                        string element = MySheet.Cells[lastRow, j + 1].Text;
                        d.vet.Add(element);
                    }
                    t.Add(d);
                    // The first row stored is the header, so it is kept out of the combo; each
                    // later row adds its invoice number, which keeps combo index i matched to t[i
                    // + 1].
                    if (!first && iNumeroFattura >= 0)
                    {
                        cbFattura.Items.Add(d.vet[iNumeroFattura]);
                    }
                    else
                    {
                        first = false;
                    }
                }
            }
            // The workbook is closed and the sheet, workbook and Excel COM objects are released.
            // Otherwise a hidden Excel instance can stay alive after the read.
            Marshal.ReleaseComObject(MySheet);
            MyBook.Close();
            Marshal.ReleaseComObject(MyBook);
            MyApp.Quit();
            Marshal.ReleaseComObject(MyApp);
            return t;
        }


        /// <summary>
        /// Builds the RTF invoice for the selected row in the FATTURE folder of the invoice's own
        /// year, from FILES\ModelloFattura for that year, and opens it.
        /// </summary>
        private void btStampa_Click(object sender, RoutedEventArgs e)
        {
            string anno = Anno;
            try
            {
                // An invoice date that does not parse, or a row index out of range, lands in the
                // catch and ends the click with no message.
                DateTime d = Convert.ToDateTime(data[indiceNumeroFattura].vet[iData]);
                anno = d.Year.ToString();
            } catch (Exception)
            {
                return;
            }
            // Without the supplier or number column the file name cannot be built.
            if (iRagioneSocialeFornitore < 0 || iNumeroFattura < 0)
            {
                return;
            }
            // crea anno fatturazione
            if (!File.Exists(m_dir + "FATTURE " + anno + "\\"))
            {
                Directory.CreateDirectory(m_dir + "FATTURE " + anno + "\\");
            }
            string m_file = m_dir + "FILES\\ModelloFattura" + anno + ".rtf";
            // Output name is supplier, year and number, e.g. "ACME - Fattura 2020 - N. 15.rtf";
            // the PDF and mail handlers rebuild this same name, so the three must change together.
            string m_filenewRTF = m_dir + "FATTURE " + anno + "\\" + data[indiceNumeroFattura].vet[iRagioneSocialeFornitore] + " - Fattura " + anno + " - N. " + data[indiceNumeroFattura].vet[iNumeroFattura] + ".rtf";
            if (!File.Exists(m_file))
            {
                MessageBox.Show("Manca il file modello: " + m_file + ".");
                return;
            }
            if (File.Exists(m_filenewRTF))
            {
                // Yes overwrites, No opens the existing file without touching it, and Cancel
                // stops.
                var result = MessageBox.Show("Il file: " + m_filenewRTF + " esiste già: Sovrascrivere?", "Attenzione", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.No)
                {
                    Process.Start(m_filenewRTF);
                    return;
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }
            if (File.Exists(m_filenewRTF))
            {
                File.Delete(m_filenewRTF);
            }
            // The second argument lets the reader detect the encoding from a byte order mark.
            StreamReader sr = new StreamReader(m_file, true);
            string text = sr.ReadToEnd();
            sr.Close();
            // Every header tag in the template is replaced; tags with an empty cell are removed,
            // and tags with no matching header stay as written.
            for (int j = 0; j < campi.vet.Count; j++)
            {
                string tag = "<<" + campi.vet[j] + ">>";
                if (!string.IsNullOrEmpty(data[indiceNumeroFattura].vet[j]))
                {
                    // Values go through EscapeRtf so that braces, backslashes and accented letters
                    // do not break the RTF markup.
                    text = text.Replace(tag, EscapeRtf(data[indiceNumeroFattura].vet[j]));
                }
                else
                {
                    text = text.Replace(tag, string.Empty);
                }
            }
            StreamWriter write = new StreamWriter(m_filenewRTF, true);
            write.Write(text);
            write.Close();
            // The finished file is opened with the program Windows associates with .rtf.
            Process.Start(m_filenewRTF);
        }

        /// <summary>
        /// Backslashes and braces are escaped, and characters outside ASCII become \uN? codes, so
        /// a cell value reads in the invoice as it does in the sheet.
        /// </summary>
        private static string EscapeRtf(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c > 127)
                {
                    sb.Append("\\u").Append((short)c).Append('?');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Converts the selected invoice's RTF, built by btStampa_Click, into a PDF with the same
        /// name in the same folder, using a hidden Word instance, and then opens the PDF.
        /// </summary>
        private void btPDF_Click(object sender, RoutedEventArgs e)
        {
            string anno = Anno;
            try
            {
                // Same year rule as printing: an unparsable date or a bad index ends the click
                // silently.
                DateTime d = Convert.ToDateTime(data[indiceNumeroFattura].vet[iData]);
                anno = d.Year.ToString();
            }
            catch (Exception)
            {
                return;
            }
            // Without the supplier or number column the file name cannot be built.
            if (iRagioneSocialeFornitore < 0 || iNumeroFattura < 0)
            {
                return;
            }
            string m_filenew = m_dir + "FATTURE " + anno + "\\" + data[indiceNumeroFattura].vet[iRagioneSocialeFornitore] + " - Fattura " + anno + " - N. " + data[indiceNumeroFattura].vet[iNumeroFattura] + ".rtf";
            string m_filenewpdf = m_dir + "FATTURE " + anno + "\\" + data[indiceNumeroFattura].vet[iRagioneSocialeFornitore] + " - Fattura " + anno + " - N. " + data[indiceNumeroFattura].vet[iNumeroFattura] + ".pdf";
            // The RTF must already exist; printing has to come first.
            if (!File.Exists(m_filenew))
            {
                MessageBox.Show("Manca il file: " + m_filenew + ".");
                return;
            }
            if (File.Exists(m_filenewpdf))
            {
                // Yes replaces the PDF, No opens the existing one, and Cancel stops.
                var result = MessageBox.Show("Il file: " + m_filenewpdf + " esiste già: Sovrascrivere?", "Attenzione", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.No)
                {
                    Process.Start(m_filenewpdf);
                    return;
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }
            object oMissing = System.Reflection.Missing.Value;
            object oHidden = false;
            Word._Application oWord;
            Word._Document oDoc;
            oWord = new Word.Application();
            oDoc = new Word.Document();
            oWord.Visible = false;
            object filepath = m_filenew;
            // Documents.Add uses the RTF as a template, so Word opens a new document with its
            // content and leaves the RTF file as it is.
            Word._Document aDoc = oWord.Documents.Add(ref filepath, ref oMissing, ref oMissing, ref oMissing);
            object newFileName = m_filenewpdf;
            // wdFormatPDF makes SaveAs write a PDF instead of a Word file.
            object fileFormat = Word.WdSaveFormat.wdFormatPDF;
            aDoc.SaveAs(ref newFileName, ref fileFormat, ref oMissing, ref oMissing);
            // Both documents are closed without saving and Word is quit, so that no hidden Word
            // process is left running after the export.
            aDoc.Close(ref oHidden, ref oMissing, ref oMissing);
            oDoc.Close(ref oHidden, ref oMissing, ref oMissing);
            Marshal.ReleaseComObject(oDoc);
            oWord.Quit(ref oHidden, ref oMissing, ref oMissing);
            Process.Start(m_filenewpdf);
        }

        /// <summary>
        /// Reloads the workbook while a wait window is shown; the returned list replaces data, and
        /// the combo has already been refilled during the read.
        /// </summary>
        private void btCarrello_Click(object sender, RoutedEventArgs e)
        {
            QUOTE2021.WaitWindow wait = new QUOTE2021.WaitWindow();
            wait.Show();
            data = GetExcelData();
            wait.Close();
        }

        /// <summary>
        /// Lets the user pick another workbook, which also becomes the one read by later loads, and
        /// opens it in its associated program.
        /// </summary>
        private void btXls_Click(object sender, RoutedEventArgs e)
        {
            m_FileFattureDatabase = GetFileFattureDatabase();
            if (File.Exists(m_FileFattureDatabase))
            {
                Process.Start(m_FileFattureDatabase);
            }
        }

        /// <summary>
        /// Maps the combo choice to a data row and caches that row's PDF path, e-mail and supplier
        /// name for the mail handlers. An entry at combo index 2 selects data[3].
        /// </summary>
        private void cbFattura_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection SelectedIndex is -1, which gives row 0, the header; its DATA cell
            // does not parse as a date, so the catch below returns with the cached values cleared.
            indiceNumeroFattura = cbFattura.SelectedIndex + 1;
            // The cached values are cleared first so that a failed selection cannot leave the
            // previous invoice's address or attachment in place.
            m_FileFatturaPdf = null;
            m_Email = null;
            m_RagioneSocialeFornitore = null;
            if (indiceNumeroFattura < 0 || indiceNumeroFattura >= data.Count)
            {
                return;
            }
            string anno = Anno;
            try
            {
                DateTime d = Convert.ToDateTime(data[indiceNumeroFattura].vet[iData]);
                anno = d.Year.ToString();
            }
            catch (Exception)
            {
                return;
            }
            // The PDF path is built only when both columns exist in this row, so a missing header
            // leaves it empty.
            if (iRagioneSocialeFornitore >= 0 && iNumeroFattura >= 0 &&
                iRagioneSocialeFornitore < data[indiceNumeroFattura].vet.Count &&
                iNumeroFattura < data[indiceNumeroFattura].vet.Count)
                {
                // This path is the one btPDF_Click writes, so a PDF made for this row is found
                // here; the mail handlers still check that the file exists.
                m_FileFatturaPdf = m_dir + "FATTURE " + anno + "\\" + data[indiceNumeroFattura].vet[iRagioneSocialeFornitore] + " - Fattura " + anno + " - N. " + data[indiceNumeroFattura].vet[iNumeroFattura] + ".pdf";
            }
            if (iEmail >= 0 && iEmail < data[indiceNumeroFattura].vet.Count)
            {
                m_Email = data[indiceNumeroFattura].vet[iEmail];
            }
            if (iRagioneSocialeFornitore >= 0 && iRagioneSocialeFornitore < data[indiceNumeroFattura].vet.Count)
            {
                m_RagioneSocialeFornitore = data[indiceNumeroFattura].vet[iRagioneSocialeFornitore];
            }
        }

        /// <summary>
        /// Replaces double quotes with single quotes so a value cannot end the quoted part of a
        /// command-line argument early; null becomes an empty string.
        /// </summary>
        private static string SanitizeArgument(string value)
        {
            return value == null ? string.Empty : value.Replace("\"", "'");
        }

        /// <summary>
        /// Fills the body template into the temporary body file and the subject template into a
        /// string, then starts Thunderbird with a compose window and waits for it to close.
        /// </summary>
        private void btThunderbird_Click(object sender, RoutedEventArgs e)
        {
            if (cbFattura.SelectedIndex < 0)
            {
                return;
            }
            if (indiceNumeroFattura < 0 || indiceNumeroFattura >= data.Count)
            {
                return;
            }
            if (File.Exists(m_BodyEmail))
            {
                StreamReader file = new StreamReader(m_BodyEmail, false);
                string text = file.ReadToEnd();
                file.Close();
                // Tags are filled without RTF escaping here, since the result is plain text.
                for (int j = 0; j < campi.vet.Count; j++)
                {
                    string tag = "<<" + campi.vet[j] + ">>";
                    if (!string.IsNullOrEmpty(data[indiceNumeroFattura].vet[j]))
                    {
                        text = text.Replace(tag, data[indiceNumeroFattura].vet[j]);
                    }
                    else
                    {
                        text = text.Replace(tag, string.Empty);
                    }
                }
                // Thunderbird reads the body from this file, named through message= in both
                // compose argument forms below.
                StreamWriter writer = new StreamWriter(m_BodyEmailTemp, false);
                writer.Write(text);
                writer.Close();
            }
            // Default subject is the supplier name and today's short date in the current culture;
            // a subject file, if present, replaces it entirely.
            string Subject = string.Format("{0} - Fattura del {1}", m_RagioneSocialeFornitore, DateTime.Now.ToShortDateString());
            if (File.Exists(m_SoggettoEmail))
            {
                StreamReader file = new StreamReader(m_SoggettoEmail, false);
                string text = file.ReadToEnd();
                file.Close();
                for (int j = 0; j < campi.vet.Count; j++)
                {
                    string tag = "<<" + campi.vet[j] + ">>";
                    if (!string.IsNullOrEmpty(data[indiceNumeroFattura].vet[j]))
                    {
                        text = text.Replace(tag, data[indiceNumeroFattura].vet[j]);
                    }
                    else
                    {
                        text = text.Replace(tag, string.Empty);
                    }
                }
                Subject = text;
            }
            bool bPath = false;
            string[] PathArray = { "C:", "D:", "E:", "F:", "G:", "H:", "I:", "J:", "K:", "L:" };
            string path = PathArray[0] + "\\thunderbird\\thunderbird.exe";
            // Each drive from C: to L: is tried for a root-level thunderbird folder, then the two
            // standard Program Files locations; the first existing executable wins.
            for (int j = 0; j < PathArray.Length; j++)
            {
                path = PathArray[j] + "\\thunderbird\\thunderbird.exe";
                if (File.Exists(path))
                {
                    bPath = true;
                    break;
                }
            }
            if (bPath == false)
            {
                path = "C:\\Program Files (x86)\\Mozilla Thunderbird\\thunderbird.exe";
                if (File.Exists(path))
                {
                    bPath = true;
                }
                else
                {
                    bPath = false;
                }
            }
            if (bPath == false)
            {
                path = "C:\\Programmi\\Mozilla Thunderbird\\thunderbird.exe";
                if (File.Exists(path))
                {
                    bPath = true;
                }
                else
                {
                    bPath = false;
                }
            }
            if (bPath == true)
            {
                Process prc = new Process();
                prc.EnableRaisingEvents = false;
                prc.StartInfo.FileName = path;
                if (bPath)
                {
                    // The attachment is added only when a PDF path was built for this row and the
                    // file exists; without it the message is composed with no attachment.
                    if (string.IsNullOrEmpty(m_FileFatturaPdf) || !File.Exists(m_FileFatturaPdf))
                    {
                        // Address and subject pass through SanitizeArgument, but the two file
                        // paths are inserted as they are.
                        prc.StartInfo.Arguments = string.Format("-compose to=\"{0}\",message=\"{1}\",subject=\"{2}\"", SanitizeArgument(m_Email), m_BodyEmailTemp, SanitizeArgument(Subject));
                    }
                    else
                    {
                        prc.StartInfo.Arguments = string.Format("-compose to=\"{0}\",attachment=\"{1}\",message=\"{2}\",subject=\"{3}\"", SanitizeArgument(m_Email), m_FileFatturaPdf, m_BodyEmailTemp, SanitizeArgument(Subject));
                    }
                }
                prc.Start();
                // WaitForExit blocks the window until this Thunderbird process exits.
                prc.WaitForExit();
            }
            else
            {
                MessageBox.Show("There is no Thunderbird in this computer!", "SystemError");
            }
        }

        /// <summary>
        /// The preview event tunnels, so a double click on any control in the window also shows the
        /// credits box.
        /// </summary>
        private void Window_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("Fatture 2.0 - Copyright 2021 - powered by Mario Rossi - www.mariorossi.example - www.mrweb.example - rev. 19/04/2021", "Fatture 2.0 by Mario Rossi", MessageBoxButton.OK);
        }

        /// <summary>
        /// Builds subject and body from the same templates as the Thunderbird case and starts
        /// Outlook with a new message, then waits for it to close.
        /// </summary>
        private void btOutlook_Click(object sender, RoutedEventArgs e)
        {
            if (cbFattura.SelectedIndex < 0)
            {
                return;
            }
            if (indiceNumeroFattura < 0 || indiceNumeroFattura >= data.Count)
            {
                return;
            }
            // This pass writes only the temporary body file; the body for Outlook is built again
            // from the same template further down.
            if (File.Exists(m_BodyEmail))
            {
                StreamReader file = new StreamReader(m_BodyEmail, false);
                string text = file.ReadToEnd();
                file.Close();
                for (int j = 0; j < campi.vet.Count; j++)
                {
                    string tag = "<<" + campi.vet[j] + ">>";
                    if (!string.IsNullOrEmpty(data[indiceNumeroFattura].vet[j]))
                    {
                        text = text.Replace(tag, data[indiceNumeroFattura].vet[j]);
                    }
                    else
                    {
                        text = text.Replace(tag, string.Empty);
                    }
                }
                StreamWriter writer = new StreamWriter(m_BodyEmailTemp, false);
                writer.Write(text);
                writer.Close();
            }
            string Subject = string.Format("{0} - Fattura del {1}", m_RagioneSocialeFornitore, DateTime.Now.ToShortDateString());
            string bodyCompleto = string.Empty;
            if (File.Exists(m_SoggettoEmail))
            {
                StreamReader file = new StreamReader(m_SoggettoEmail, false);
                string text = file.ReadToEnd();
                file.Close();
                for (int j = 0; j < campi.vet.Count; j++)
                {
                    string tag = "<<" + campi.vet[j] + ">>";
                    if (!string.IsNullOrEmpty(data[indiceNumeroFattura].vet[j]))
                    {
                        text = text.Replace(tag, data[indiceNumeroFattura].vet[j]);
                    }
                    else
                    {
                        text = text.Replace(tag, string.Empty);
                    }
                }
                Subject = text;
            }
            // The filled body is kept in memory, since Outlook receives the body on its command
            // line.
            if (File.Exists(m_BodyEmail))
            {
                StreamReader file = new StreamReader(m_BodyEmail, false);
                string text = file.ReadToEnd();
                file.Close();
                for (int j = 0; j < campi.vet.Count; j++)
                {
                    string tag = "<<" + campi.vet[j] + ">>";
                    if (!string.IsNullOrEmpty(data[indiceNumeroFattura].vet[j]))
                    {
                        text = text.Replace(tag, data[indiceNumeroFattura].vet[j]);
                    }
                    else
                    {
                        text = text.Replace(tag, string.Empty);
                    }
                }
                bodyCompleto = text;
            }

            bool bPath = true;

            string[] PathArray = { @"C:\Program Files (x86)\Microsoft Office\Office12\OUTLOOK.exe",//Office 2007
                                    @"C:\Program Files (x86)\Microsoft Office\Office14\OUTLOOK.exe",//2010
                                    @"C:\Program Files\Microsoft Office\Office16\OUTLOOK.exe" ,
                                    @"C:\Programmi\Microsoft Office\root\Office16\OUTLOOK.exe" ,
                                    @"C:\Program Files\Microsoft Office\root\Office16\OUTLOOK.exe" };
            // The Office14 path is tried first; while it is missing, each array entry is tried in
            // order, and the loop ends with the first existing path or with the last entry.
            string path = @"C:\Program Files (x86)\Microsoft Office\Office14\OUTLOOK.exe";
            int iVet = 0;
            while (!System.IO.File.Exists(path) && iVet < PathArray.Length)
            {
                path = PathArray[iVet++];
            }
            // If even the path the loop ended on is missing, no Outlook was found.
            if (!System.IO.File.Exists(path))
            {
                bPath = false;
            }
            if (bPath)
            {
                Process prc = new Process();
                prc.EnableRaisingEvents = false;
                prc.StartInfo.FileName = path;
                if (bPath == true)
                {
                    // /m takes a mailto-style string with subject and body added, percent-encoded,
                    // and /a attaches the PDF path chosen at selection time when that PDF exists.
                    // Here the body is passed inline, unlike the Thunderbird case.
                    string xArgument = string.Format("/c ipm.note /m \"{0}&subject={1}&body={2}\"", SanitizeArgument(m_Email), Uri.EscapeDataString(Subject), Uri.EscapeDataString(bodyCompleto));
                    // As with Thunderbird, a PDF that was never made simply leaves the message
                    // without an attachment.
                    if (!string.IsNullOrEmpty(m_FileFatturaPdf) && File.Exists(m_FileFatturaPdf))
                    {
                        xArgument += string.Format(" /a \"{0}\"", m_FileFatturaPdf);
                    }
                    prc.StartInfo.Arguments = xArgument;
                }
                prc.Start();
                // The window stays blocked until this Outlook process exits.
                prc.WaitForExit();
            }
            else
            {
                MessageBox.Show("There is no Outlook in this computer!", "SystemError");
            }
        }


        /// <summary>
        /// One sheet row: the cell texts in column order, with the same layout for the header row
        /// held in campi and for each entry in data.
        /// </summary>
        public class DataBase
        {
            public List<string> vet;
        }
    }
}

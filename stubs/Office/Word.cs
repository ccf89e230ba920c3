// Stand-in for Word's interop types, used where Office cannot be had: only what
// MainWindow.btPDF_Click calls. Word itself is not rebuilt; saving as PDF runs LibreOffice
// headless on the document that Documents.Add was given.
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatPDF
    }

    public interface _Application
    {
        bool Visible { get; set; }

        Documents Documents { get; }

        void Quit(ref object saveChanges, ref object format, ref object route);
    }

    public interface _Document
    {
        void SaveAs(ref object fileName, ref object fileFormat, ref object lockComments, ref object password);

        void Close(ref object saveChanges, ref object format, ref object route);
    }

    public class Application : _Application
    {
        public bool Visible { get; set; }

        public Documents Documents { get; } = new Documents();

        /// <summary>
        /// Does nothing in this stub, unlike Word, which quits the application and honours the save
        /// option passed.
        /// </summary>
        public void Quit(ref object saveChanges, ref object format, ref object route)
        {
        }
    }

    public class Documents
    {
        public _Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible)
        {
            return new Document { Source = (string)template };
        }
    }

    public class Document : _Document
    {
        // The file the document was made from.
        internal string Source;

        public void SaveAs(ref object fileName, ref object fileFormat, ref object lockComments, ref object password)
        {
            // Any format other than PDF throws here, unlike Word's SaveAs, which also writes other
            // formats.
            if (!(fileFormat is WdSaveFormat.wdFormatPDF))
            {
                throw new NotSupportedException("Only PDF is supported.");
            }
            string target = Path.GetFullPath((string)fileName);
            string folder = Path.GetDirectoryName(target);
            ProcessStartInfo info = new ProcessStartInfo("soffice", string.Format("--headless --convert-to pdf --outdir \"{0}\" \"{1}\"", folder, Source));
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new IOException("LibreOffice could not convert " + Source + ".");
                }
            }
            string produced = Path.Combine(folder, Path.GetFileNameWithoutExtension(Source) + ".pdf");
            if (produced != target)
            {
                File.Delete(target);
                File.Move(produced, target);
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas Word closes the document.
        /// </summary>
        public void Close(ref object saveChanges, ref object format, ref object route)
        {
        }
    }
}

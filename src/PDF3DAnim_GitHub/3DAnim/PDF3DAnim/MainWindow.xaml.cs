/*
 * Lets the user load a state XML file, check assemblies in a list, and write those choices into
 * the file before saving it or passing it to an external report generator. Loading parses the file
 * into a shared static XElement and lists each Assembly element's input file name. CreateState
 * edits that in-memory tree in place from the check states, and the save and run handlers both
 * call it first. Until a file has loaded, the save and run handlers return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;


namespace PDF3DAnim
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Parsed state file root, shared by every handler and changed in place by CreateState;
        /// null until a load succeeds.
        /// </summary>
        static XElement stateFile = null;
        static string xmlDir = null;
        /// <summary>
        /// The save handler checks xmlFile and the run handler checks xmlDir, so both do nothing
        /// before a load.
        /// </summary>
        static string xmlFile = null;

        /// <summary>
        /// Set in the constructor and used to find the help PDF.
        /// </summary>
        static private string runPath = null;
        static string pdfHelp = "PDF3DAnimHelper.pdf";

        public MainWindow()
        {
            InitializeComponent();
            runPath = AppDomain.CurrentDomain.BaseDirectory;
            Console.WriteLine(runPath);
        }

        /// <summary>
        /// Adds rows in document order, which CreateState relies on when it pairs rows with
        /// Assembly elements by index.
        /// </summary>
        private void GetAssemblies()
        {
            List<AssemblyData> assemblyDataList = new List<AssemblyData>();

            foreach (var xelm in stateFile.Elements("Assembly").ToList())
            {

                var input = xelm.Element("InputFileName").Attribute("value").Value;
                // Keeps only the file name, e.g. "models/part.stp" becomes "part.stp"; each
                // Assembly needs an InputFileName child with a value attribute.
                var targetObj = Path.GetFileName(input);

                Console.WriteLine(targetObj);
                assemblyDataList.Add(new AssemblyData { TargetObj = targetObj, Anim = false });
            }
            assemblyList.ItemsSource = assemblyDataList;
        }

        /// <summary>
        /// Create State XML.
        /// </summary>

        private void CreateState()
        {
            // Leaves the tree untouched when no file is loaded or the list has no rows.
            if (stateFile == null)
            {
                return;
            }

            var rowCound = assemblyList.Items.Count;
            Console.WriteLine("rowCound = " + rowCound);
            if (rowCound == 0)
            {
                return;
            }

            int index = 0;
            int indexAnim = 0;

            foreach (var xelm in stateFile.Elements("Assembly").ToList())
            {

                // Pairing is by position, so the rows must still match the Assembly elements one
                // to one and in order.
                AssemblyData item = (AssemblyData)assemblyList.Items[index];

                Console.WriteLine(item.TargetObj + ":" + item.Anim);
                // Names count only unchecked rows: with four assemblies and the second checked,
                // the first, third and fourth get node_00000, node_00001 and node_00002, and
                // indexAnim ends at 3.
                if (item.Anim == false)
                {
                    //Set NodeName to assembly node.

                    string cnv = "node_" + indexAnim.ToString().PadLeft(5, '0');

                    // Reuses an existing NodeName so repeated runs never add a second one.
                    if (xelm.Elements("NodeName").Any())
                    {
                        xelm.Element("NodeName").SetAttributeValue("value", cnv);
                    }
                    else
                    {
                        var nname = new XElement("NodeName", new XAttribute("value", cnv));
                        xelm.Add(nname);
                    }

                    indexAnim++;
                }
                else
                {
                    //Remove NodeName to assembly node.

                    if (xelm.Elements("NodeName").Any())
                    {
                        // Checked assemblies lose any NodeName left from an earlier run.
                        xelm.Element("NodeName").Remove();
                    }
                }
                index++;
            }

            // When every row is checked, the NodeName edits above are already applied but
            // SequenceAnimation stays as it was, and callers still go on to save or run.
            if (indexAnim == 0)
            {
                MessageBox.Show("Warning : there is no time target (all checked?). ");
                return;
            }

            // The state file must contain a SequenceAnimation element.
            XElement sequenceAnimation = stateFile.Element("SequenceAnimation");
            sequenceAnimation.SetAttributeValue("animateAssemblies", "false");

            //Create Node element in SequenceAnimation
            if (sequenceAnimation.Elements("Node").Any())
            {
                // ToList snapshots the nodes so removing them does not disturb the enumeration;
                // old entries are cleared so the new list replaces them.
                foreach (var xelm in sequenceAnimation.Elements("Node").ToList())
                {
                    xelm.Remove();
                }
            }

            // One Node per name handed out above, in the same order.
            for (int i = 0; i < indexAnim; i++)
            {
                string cnv = "node_" + i.ToString().PadLeft(5, '0');
                var xelm = new XElement("Node", new XAttribute("value", cnv));
                sequenceAnimation.Add(xelm);
            }
        }


        /// <summary>
        /// Click XML selection button event.
        /// </summary>
        private void Click_SelectXML(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.FileName = string.Empty;
            dlg.Title = "Select ReportGen state file.";
            dlg.Multiselect = false;
            dlg.Filter = "State file(*.pdf3dsettings)|*.pdf3dsettings|All file(*.*)|*.*";
            dlg.RestoreDirectory = false;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            if (dlg.ShowDialog() == true)
            {
                Console.WriteLine("Open file = " + dlg.FileName);

                try
                {
                    // If loading throws, the previous tree and paths stay unchanged.
                    stateFile = XElement.Load(dlg.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error cannot load state file.");
                    Console.WriteLine(ex);
                    return;
                }
                xmlFile = dlg.FileName;

                xmlDir = Path.GetDirectoryName(xmlFile);

                StateText.Text = xmlFile;

                GetAssemblies();
            }
            else
            {
                //error handling File is not selected.
                Console.WriteLine("XML File Cancel selected..");
            }
        }

        private void Click_SaveButton(object sender, RoutedEventArgs e)
        {
            if (xmlFile == null) return;

            // The tree is updated before the dialog opens, so the changes stay even if the user
            // cancels.
            CreateState();

            // E.g. "model.pdf3dsettings" is suggested as "model_tmp.pdf3dsettings".
            string newFile = Path.GetFileNameWithoutExtension(Path.GetFileName(xmlFile));
            newFile += "_tmp.pdf3dsettings";

            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = newFile;
            dlg.Title = "Save ReportGen state file.";
            dlg.Filter = "State file(*.pdf3dsettings)|*.pdf3dsettings|All file(*.*)|*.*";

            dlg.RestoreDirectory = false;

            dlg.CheckFileExists = false;
            dlg.CheckPathExists = true;
            dlg.OverwritePrompt = true;

            if (dlg.ShowDialog() == true)
            {
                Console.WriteLine("Save file = " + dlg.FileName);
                newFile = dlg.FileName;
                stateFile.Save(newFile);
            }
            else
            {
                //error handling File is not selected.
                Console.WriteLine("Save File Cancel selected..");
            }
        }

        private void Click_RunButton(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Start ReportGen..");
            if (xmlDir == null) return;

            //Create State..
            CreateState();

            //Save to a temporary file and ..
            string tmpFile = "tmp.pdf3dsettings";
            // Written in the loaded file's folder, replacing any tmp.pdf3dsettings already there.
            tmpFile = Path.Combine(xmlDir, tmpFile);

            try
            {
                stateFile.Save(tmpFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error cannot save temporary state file.");
                Console.WriteLine(ex);
                return;
            }

            //exec ReportGen.exe
            string pathToReportGen = "C:\\Program Files\\PDF3DReportGen\\PDF3DReportGen.exe";
            String argStr = @" -state " + "\"" + tmpFile;

            Console.WriteLine(pathToReportGen);
            try
            {
                // Blocks the window until the generator exits, so the file is not deleted while in
                // use.
                Process.Start(pathToReportGen, argStr).WaitForExit();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error cannot run ReportGen.");
                Console.WriteLine(ex);
            }

            //Now delete a temporary file.
            FileInfo fi = new FileInfo(tmpFile);
            // Runs whether or not the launch succeeded.
            fi.Delete();
        }

        private void Click_HelpButton(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Now click Help.");

            // The help PDF is expected in runPath, beside the executable.
            Process.Start(Path.Combine(runPath, pdfHelp));
        }

        private void Click_CloseButton(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

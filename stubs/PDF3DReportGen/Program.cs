// Stand-in for PDF3D ReportGen, a commercial program that can't be had here. It renders no PDF:
// it reads the state file that PDF3DAnim's Run hands it with -state and prints the assemblies'
// node names and the SequenceAnimation nodes that a sequence animation would be built from.
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace PDF3DReportGen
{
    class Program
    {
        static int Main(string[] args)
        {
            int index = Array.IndexOf(args, "-state");
            if (index < 0 || index + 1 >= args.Length)
            {
                Console.WriteLine("Usage: PDF3DReportGen -state <state file>");
                return 1;
            }

            string xmlFile = args[index + 1];
            if (!File.Exists(xmlFile))
            {
                Console.WriteLine("State file not found: " + xmlFile);
                return 1;
            }

            XElement stateFile;
            try
            {
                stateFile = XElement.Load(xmlFile);
            }
            catch (XmlException ex)
            {
                Console.WriteLine("State file is not XML: " + ex.Message);
                return 1;
            }

            foreach (var xelm in stateFile.Elements("Assembly"))
            {
                var input = xelm.Element("InputFileName").Attribute("value").Value;
                var nodeName = xelm.Element("NodeName");
                Console.WriteLine(Path.GetFileName(input) + ": "
                    + (nodeName == null ? "no NodeName" : nodeName.Attribute("value").Value));
            }

            XElement sequenceAnimation = stateFile.Element("SequenceAnimation");
            Console.WriteLine("SequenceAnimation animateAssemblies = " + sequenceAnimation.Attribute("animateAssemblies")?.Value);
            foreach (var xelm in sequenceAnimation.Elements("Node"))
            {
                Console.WriteLine("Node " + xelm.Attribute("value").Value);
            }
            return 0;
        }
    }
}

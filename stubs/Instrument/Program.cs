// Stand-in for the instrument, a device that is not here: the command line that writes a chip run folder
// (see InstrumentRun). Parameters come as key=value arguments and/or lines of a parameter file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia.Instrument
{
    public static class Program
    {
        private const string Help =
@"Pelmemex.VelnoRia.Instrument <run folder> [<parameter file>] [key=value ...]
Writes <run folder>/ChipRun.bml, Data/*.tif and Data/RunLog.txt. The parameter file holds the same key=value
pairs, one a line (# starts a comment). Keys:
  chip=12.12                chip type from ApplicationData/ChipDefinitions
  app=GeneExpression        GeneExpression, SNP, DID, MeltingCurve or ImmunoMatrix
  dyes=FAM,ROX              reporter dye(s), then the passive reference last
  cycles=40  firstcycle=1   PCR cycles imaged (one image per dye per cycle)
  melt=60,95,0.5            melting curve: start, end, step in degrees (one image per dye per step)
  mca=TmAnalysis            melting curve analysis: TmAnalysis, GenotypingDiploid, GenotypingPolyploid or MutantDetection
  noise=5  barcode=...  systemid=...  chipdefinitions=<folder>
Chamber curves (X, Y: chamber column and row in the image, 0-based; a number, a range 2-5 or *):
  ct=X,Y,Ct[,amplitude]     amplification reaching half its plateau at cycle Ct
  tm=X,Y,Tm[,amplitude]     melting curve falling at temperature Tm
  snp=X,Y,ratio[,Ct]        two reporters sharing the plateau: ratio to the first, 1-ratio to the second
  hit=X,Y[,Ct]              digital positive chamber (Ct 25 by default)
  level=X,Y,intensity       constant reporter intensity (immuno)
Chambers without a curve stay flat.";

        public static int Main(string[] args)
        {
            if (args.Length < 1 || args[0].StartsWith("-"))
            {
                Console.WriteLine(Help);
                return 1;
            }
            try
            {
                DATA_FILE_PATH.InitAppDirectories();
                XML_FILE_PATH.InitAppDirectories();
                List<string> lines = new List<string>();
                for (int i = 1; i < args.Length; i++)
                {
                    if (args[i].Contains("="))
                        lines.Add(args[i]);
                    else
                        lines.InsertRange(0, File.ReadAllLines(args[i]));
                }
                string bml = InstrumentRun.Write(Parse(lines), Path.GetFullPath(args[0]));
                Console.WriteLine(bml);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.WriteLine(Help);
                return 2;
            }
        }

        /// <summary>
        /// Run parameters from key=value lines; later lines win.
        /// </summary>
        public static RunParameters Parse(IEnumerable<string> lines)
        {
            RunParameters p = new RunParameters();
            foreach (string raw in lines)
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                    continue;
                int eq = line.IndexOf('=');
                if (eq < 1)
                    throw new ArgumentException("Not a key=value line: " + raw);
                string key = line.Substring(0, eq).Trim().ToLowerInvariant();
                string[] v = line.Substring(eq + 1).Split(',');
                for (int i = 0; i < v.Length; i++)
                    v[i] = v[i].Trim();
                switch (key)
                {
                    case "chip": p.ChipType = v[0]; break;
                    case "app": p.Application = (VelnoRiaApplications)Enum.Parse(typeof(VelnoRiaApplications), v[0], true); break;
                    case "dyes":
                        if (v.Length < 2)
                            throw new ArgumentException("dyes needs a reporter and the passive reference");
                        p.ReferenceDye = v[v.Length - 1];
                        p.ReporterDyes = new string[v.Length - 1];
                        Array.Copy(v, p.ReporterDyes, v.Length - 1);
                        break;
                    case "cycles": p.Cycles = int.Parse(v[0], CultureInfo.InvariantCulture); break;
                    case "firstcycle": p.FirstCycle = int.Parse(v[0], CultureInfo.InvariantCulture); break;
                    case "melt": p.MeltStart = Num(v, 0); p.MeltEnd = Num(v, 1); p.MeltStep = Num(v, 2); break;
                    case "mca": p.MeltAnalysis = (MeltingCurveAnalysisType)Enum.Parse(typeof(MeltingCurveAnalysisType), v[0], true); break;
                    case "noise": p.Noise = Num(v, 0); break;
                    case "barcode": p.Barcode = v[0]; break;
                    case "systemid": p.SystemID = v[0]; break;
                    case "chipdefinitions": p.ChipDefinitionFolder = v[0]; break;
                    case "ct": case "tm": case "snp": case "hit": case "level":
                        SetCurves(p, key, v);
                        break;
                    default:
                        throw new ArgumentException("Unknown key " + key);
                }
            }
            return p;
        }

        private static double Num(string[] v, int i)
        {
            if (i >= v.Length)
                throw new ArgumentException("Missing value " + (i + 1) + " in " + string.Join(",", v));
            return double.Parse(v[i], CultureInfo.InvariantCulture);
        }

        private static void SetCurves(RunParameters p, string key, string[] v)
        {
            int x0, x1, y0, y1;
            Range(v[0], out x0, out x1);
            Range(v.Length > 1 ? v[1] : "", out y0, out y1);
            for (int x = x0; x <= x1; x++)
            {
                for (int y = y0; y <= y1; y++)
                {
                    ChamberCurve c = p.Chamber(x, y);
                    switch (key)
                    {
                        case "ct": c.Ct = Num(v, 2); if (v.Length > 3) c.Amplitude = Num(v, 3); break;
                        case "tm": c.Tm = Num(v, 2); if (v.Length > 3) c.Amplitude = Num(v, 3); break;
                        case "snp": c.Ratio = Num(v, 2); c.Ct = v.Length > 3 ? Num(v, 3) : 20; break;
                        case "hit": c.Ct = v.Length > 2 ? Num(v, 2) : 25; break;
                        case "level": c.Level = Num(v, 2); break;
                    }
                }
            }
        }

        // "*" is every chamber (up to 255), "a-b" a range, "a" one chamber.
        private static void Range(string s, out int from, out int to)
        {
            if (s == "*")
            {
                from = 0;
                to = 255;
                return;
            }
            string[] r = s.Split('-');
            from = int.Parse(r[0], CultureInfo.InvariantCulture);
            to = r.Length > 1 ? int.Parse(r[1], CultureInfo.InvariantCulture) : from;
        }
    }
}

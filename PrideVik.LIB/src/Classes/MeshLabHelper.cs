/*
 * Runs the meshlabserver command-line tool on mesh files. Each public method builds one argument
 * string from an input path, an output path and a fixed .mlx filter script under
 * Tools.MeshLabRoot. It starts meshlabserver from that same folder as a hidden child process,
 * blocks until the process exits, and turns the result into a bool. QuoteArgument escapes each of
 * the three paths before they are joined, so a path with spaces or quotes still reaches the tool
 * as a single argument. The methods differ in the script file, in the -m option (vc, wt or none)
 * and in whether a failure is logged through UserMethods.ParseError. WrlToObj is the only method
 * that calls another one: it runs BoundrySmoothing on its input before the conversion.
 * Tools.MeshLabRoot is joined to file names by plain concatenation, so it must end with a
 * directory separator.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace PrideVik.LIB.Classes
{
    public static class MeshLabHelper
    {
        /// <summary>
        /// Wraps one value in double quotes and escapes it for Windows argv parsing. Under those
        /// rules backslashes are literal unless a quote follows them. In that case 2n backslashes
        /// plus a quote give n backslashes and end the argument, while 2n+1 backslashes plus a
        /// quote give n backslashes and a literal quote. For example, a"b becomes "a\"b", a\"b
        /// becomes "a\\\"b", and C:\dir\ becomes "C:\dir\\". An empty value becomes "", which
        /// parses as one empty argument. A null value throws when enumerated, and every caller
        /// catches that as a failure.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var sb = new StringBuilder("\"");
            // Holds the length of the current run of backslashes. The run is not written yet,
            // because how many backslashes to write depends on the character that follows it.
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    // The run stays pending until a non-backslash character or the end of the
                    // string decides how it is written.
                    continue;
                }
                // Before a quote the run is doubled and one more backslash is added, so the quote
                // survives as a literal. Before any other character the run is copied unchanged,
                // because Windows parsing leaves such backslashes alone.
                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                // Resets the count after the run has been written, so backslashes are never
                // carried past a non-backslash character.
                backslashes = 0;
                sb.Append(c);
            }
            // A trailing run sits just before the closing quote, so it is doubled to keep that
            // quote as the end of the argument. For example, the input dir\ ends as dir\\ followed
            // by the closing quote.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Runs meshlabserver on input with the stored Laplacian filter script and writes output
        /// with vertex colours kept (-m vc). It returns false when starting or waiting on the
        /// process throws, or when meshlabserver exits with a non-zero code.
        /// </summary>
        public static bool LaplacianSmoothing(string input, string output)
        {
            // Every path through the try or the catch overwrites this initial true before it is
            // returned.
            bool isMySuccess = true;
            try
            {
                string arguments;
                // The filter script is named relative to MeshLabRoot, the same folder that holds
                // the executable.
                string smoothingFilterPath = Tools.MeshLabRoot + @"LaplacianFilter.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m vc -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                // CreateNoWindow only takes effect when UseShellExecute is false. Together these
                // settings stop a console window from appearing for meshlabserver.
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                // There is no timeout, so the calling thread stays blocked for as long as
                // meshlabserver keeps running.
                process.WaitForExit();
                // ExitCode can only be read once the process has exited, which WaitForExit
                // guarantees. Reading it earlier throws InvalidOperationException.
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                // Exceptions, such as a Win32Exception from Start when the executable is missing,
                // are logged under the tag "SmoothFile". The method then returns false instead of
                // rethrowing.
                UserMethods.ParseError(er, "SmoothFile", true);
                isMySuccess = false;
            }
            return isMySuccess;
        }

        /// <summary>
        /// Performs the same run as LaplacianSmoothing but uses LightLaplacianFilter.mlx. It keeps
        /// vertex colours with -m vc and logs failures under "SmoothFile".
        /// </summary>
        public static bool LightLaplacianSmoothing(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"LightLaplacianFilter.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m vc -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "SmoothFile", true);
                isMySuccess = false;
            }
            return isMySuccess;
        }

        /// <summary>
        /// Applies the stored rotation script and keeps wedge texture coordinates (-m wt). Success
        /// means that the process started and exited with code 0.
        /// </summary>
        public static bool Rotate180(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                string arguments;
                // Despite the variable name, this holds the path of the rotation script
                // Rotate.mlx.
                string smoothingFilterPath = Tools.MeshLabRoot + @"Rotate.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m wt -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                // The rotation counts as successful only if meshlabserver both starts and exits
                // with code 0.
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                // Start or wait failures are logged under "Rotate180" and reported as false.
                UserMethods.ParseError(er, "Rotate180", true);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Applies FlipXAxis.mlx to input and writes the result to output with -m wt. Exceptions
        /// are logged under "FlipXAxis", and a non-zero exit code also returns false.
        /// </summary>
        public static bool FlipXAxis(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"FlipXAxis.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m wt -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "FlipXAxis", true);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Works like FlipXAxis but runs FlipZAxis.mlx. Exceptions are logged under "FlipZAxis".
        /// </summary>
        public static bool FlipZAxis(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"FlipZAxis.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m wt -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "FlipZAxis", true);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Runs two meshlabserver processes one after the other. BoundrySmoothing runs first, then
        /// WrlToObj.mlx runs with -m wt on the smoothed file. Only the exit code of the second
        /// process decides the returned value.
        /// </summary>
        public static bool WrlToObj(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                // Input is passed as both source and target, so the caller's input file is
                // rewritten in place before conversion. That rewrite remains even if the
                // conversion later fails. The bool from this step is not used, so conversion
                // proceeds on whatever file is then at input.
                BoundrySmoothing(input, input);
                string arguments;

                string smoothingFilterPath = Tools.MeshLabRoot + @"WrlToObj.mlx";
                // The conversion reads input again, which by now holds the boundary-smoothed mesh.
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m wt -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "WrlToObj", true);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Uses the same WrlToObj.mlx script as WrlToObj, but with no boundary-smoothing step
        /// first. It passes no -m option.
        /// </summary>
        public static bool StlToObj(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"WrlToObj.mlx";
                // Without -m, the attributes saved in output are left to meshlabserver's own
                // defaults.
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                // Failures are logged under "StlToObj".
                UserMethods.ParseError(er, "StlToObj", true);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Runs BoundrySmoothing.mlx with -m wt. Callers may pass the same path as input and
        /// output, and WrlToObj does exactly that to smooth a file in place.
        /// </summary>
        public static bool BoundrySmoothing(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"BoundrySmoothing.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m wt -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                // Failures are logged under "BoundrySmoothing". The method still returns false, so
                // a caller can check the result.
                UserMethods.ParseError(er, "BoundrySmoothing", true);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Works like BoundrySmoothing but uses LightBoundrySmoothing.mlx. Failures are logged
        /// under "LightBoundrySmoothing".
        /// </summary>
        public static bool LightBoundrySmoothing(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"LightBoundrySmoothing.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m wt -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "LightBoundrySmoothing", true);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Runs Remesh.mlx with no -m option. Exceptions are caught without logging, so a false
        /// result leaves no logged reason.
        /// </summary>
        public static bool Remesh(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"Remesh.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception)
            {
                // No ParseError call here, unlike most methods in this class: the caller only sees
                // false.
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Works like Remesh but uses Remesh6Step.mlx. It also has no -m option and no logging.
        /// </summary>
        public static bool RemeshSixStep(string input, string output)
        {
            bool isSuccess = true;
            try
            {
                string arguments;
                string meashingFilterPath = Tools.MeshLabRoot + @"Remesh6Step.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -s " + QuoteArgument(meashingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isSuccess = process.ExitCode == 0;
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Runs TurnIntoTriangularMesh.mlx with -m wt. Failures are logged under the tag
        /// "SmoothFile".
        /// </summary>
        public static bool TurnIntoTriangularMesh(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"TurnIntoTriangularMesh.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m wt -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "SmoothFile", true);
                isMySuccess = false;
            }
            return isMySuccess;
        }

        /// <summary>
        /// Runs SubDivision.mlx with -m wt. Failures are logged under "SmoothFile".
        /// </summary>
        public static bool SubDivision(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"SubDivision.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m wt -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "SmoothFile", true);
                isMySuccess = false;
            }
            return isMySuccess;
        }

        /// <summary>
        /// Runs SurfaceReconstruction.mlx with -m vc. Exceptions are swallowed without logging and
        /// reported as false.
        /// </summary>
        public static bool SurfaceReconstruction(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"SurfaceReconstruction.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m vc -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception)
            {
                isMySuccess = false;
            }
            return isMySuccess;
        }

        /// <summary>
        /// Reuses the WrlToObj.mlx script but passes -m vc. WrlToObj passes -m wt and StlToObj
        /// passes no mask. There is no logging on failure.
        /// </summary>
        public static bool PlyToObj(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"WrlToObj.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m vc -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception)
            {
                isMySuccess = false;
            }
            return isMySuccess;
        }

        /// <summary>
        /// Runs IsotropicRemesh.mlx with -m vc. Exceptions are swallowed without logging.
        /// </summary>
        public static bool IsotropcRemesh(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"IsotropicRemesh.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m vc -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception)
            {
                isMySuccess = false;
            }

            return isMySuccess;
        }

        /// <summary>
        /// Runs IntenseRemeshing.mlx with -m vc. Failures are logged under "IntenseIsotopicRemesh".
        /// </summary>
        public static bool IntenseIsotopicRemesh(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"IntenseRemeshing.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m vc -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "IntenseIsotopicRemesh", true);
                isMySuccess = false;
            }

            return isMySuccess;
        }

        /// <summary>
        /// Runs RemeshForSensorPrinter.mlx with -m vc. Failures are logged under the same
        /// "IntenseIsotopicRemesh" tag as IntenseIsotopicRemesh, so log entries from the two
        /// methods look alike.
        /// </summary>
        public static bool IsotropicRemeshForSensor(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"RemeshForSensorPrinter.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m vc -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "IntenseIsotopicRemesh", true);
                isMySuccess = false;
            }

            return isMySuccess;
        }


        /// <summary>
        /// Runs FaceOrientation.mlx with -m vc. Failures are logged under "FaceOrientation" and a
        /// non-zero exit code returns false.
        /// </summary>
        public static bool FaceOrientation(string input, string output)
        {
            bool isMySuccess = true;
            try
            {
                string arguments;
                string smoothingFilterPath = Tools.MeshLabRoot + @"FaceOrientation.mlx";
                arguments = "-i " + QuoteArgument(input) + " -o " + QuoteArgument(output) + " -m vc -s " + QuoteArgument(smoothingFilterPath);
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Tools.MeshLabRoot + "meshlabserver";
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                isMySuccess = process.ExitCode == 0;
            }
            catch (Exception er)
            {
                UserMethods.ParseError(er, "FaceOrientation", true);
                isMySuccess = false;
            }
            return isMySuccess;
        }
    }
}

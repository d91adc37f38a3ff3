// The window started as with "/project": it loads the model, writes the C# project beside it and solves.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RasonExceltest;
using Xunit;

namespace RasonExceltest.Tests
{
    public class FormMainTests
    {
        [Fact]
        public void ProjectSwitchWritesTheProjectNextToTheModel()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "FormMainTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            string strModel = Path.Combine(strFolder, "Revenue.json");
            File.Copy(SdkModelTests.ModelFile("Revenue.json"), strModel);
            // The private _bSolving flag is read by reflection so that the timer can tell when the
            // solve has finished.
            FieldInfo fiSolving = typeof(FormMain).GetField("_bSolving", BindingFlags.NonPublic | BindingFlags.Instance);
            string strTitle = null;
            Exception error = null;
            // The window runs on a thread of its own, and exceptions raised there are stored in
            // error, because they would not reach the test otherwise.
            Thread thread = new Thread(delegate ()
            {
                try
                {
                    // Application.Run below returns only once the timer has closed the form, and
                    // the using blocks then dispose the form and the timer.
                    using (FormMain form = new FormMain(strModel, "", true))
                    using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        // Closing is refused while a solve runs, so the window is closed once it has finished.
                        timer.Tick += delegate
                        {
                            // The timer checks every 100 ms until the solution file has been
                            // written and the solve flag is down.
                            if (File.Exists(Path.Combine(strFolder, "Revenue.sln")) && !(bool)fiSolving.GetValue(form))
                            {
                                timer.Stop();
                                // The title is read before Close, while the form still exists.
                                strTitle = form.Text;
                                form.Close();
                            }
                        };
                        form.Shown += delegate { timer.Start(); };
                        Application.Run(form);
                    }
                }
                catch (Exception e) { error = e; }
            });
            // Windows Forms needs a single-threaded apartment; as a background thread it can't
            // keep the test process alive if the window never finishes.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // The test waits at most 60 seconds; a false result means the window never closed.
            Assert.True(thread.Join(60000), "The window did not finish.");
            Assert.Null(error);
            Assert.Equal("Revenue - Solver SDK", strTitle);
            // A simulation model, so the generated program must call Simulate.
            Assert.Contains("problem.Solver.Simulate();", File.ReadAllText(Path.Combine(strFolder, "Program.cs")));
            Assert.True(File.Exists(Path.Combine(strFolder, "Revenue.csproj")));
            Assert.True(File.Exists(Path.Combine(strFolder, "README.txt")));
            // The temporary folder is deleted only when every assertion before it passes.
            Directory.Delete(strFolder, true);
        }
    }
}

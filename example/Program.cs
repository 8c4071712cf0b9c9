// Runs the sample App through Application.Run, writing its shown page to the console.
System.Windows.Application.Run(new GridViewSample.App(), System.Console.Out);

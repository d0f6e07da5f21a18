/*
 * Starts the Windows Forms message loop on a Logicard form, passing the first command-line
 * argument as the project file.
 */
using System;
using System.Windows.Forms;
using Mravenci;

namespace Mravenci
{
    static class Program
    {
        [MTAThread]
        static void Main(string[] args)
        {
            // Stays empty when no argument is given; any arguments after the first are ignored.
            string projectFile = "";
            if (args.Length > 0)
                projectFile = args[0];

            Application.Run(new Logicard(projectFile));
        }
    }
}

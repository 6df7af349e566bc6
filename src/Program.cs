/*
 * Entry point; it hands control to UpdateManager.RunUpdate on an STA thread.
 */
using System;

namespace UpdateManager
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            UpdateManager.RunUpdate();
        }
    }
}

/*
 * Starts the Windows Forms message loop on FormMain with visual styles enabled.
 */
using System;
using System.Windows.Forms;

namespace Dijkstra
{
	static class Program
	{
		/// <summary>
		/// Главная точка входа для приложения.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new FormMain());
		}
	}
}

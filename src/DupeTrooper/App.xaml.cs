using System.Windows;

namespace DupeTrooper
{
	/// <summary>
	/// App
	/// </summary>
	public sealed partial class App : Application
	{
	}
}

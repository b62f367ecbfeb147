using System;
using System.Windows.Forms;

namespace Alravia.Data
{
	/// <summary>
	/// Signature for general component events, taking AlraviaEventArgs.
	/// </summary>
	public delegate void AlraviaEventHandler(System.Object sender, Alravia.Data.UniversalDataProvider.AlraviaEventArgs arg);
}

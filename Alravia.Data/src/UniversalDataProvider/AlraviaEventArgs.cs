using System;

namespace Alravia.Data.UniversalDataProvider
{
	/// <summary>
	/// The argument of an AlraviaEventHandler: what the callback was handed.
	/// </summary>
	public class AlraviaEventArgs : EventArgs
	{
		private Object m_Argument;

		public AlraviaEventArgs(Object arg)
		{
			m_Argument = arg;
		}

		/// <summary>The callback's argument, such as the node name of a connect.</summary>
		public Object Argument
		{
			get { return m_Argument; }
		}
	}
}

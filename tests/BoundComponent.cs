using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Alravia.Data;

namespace Alravia.Tests
{
	/// <summary>
	/// A data-bound component as a caller hands it in: it records the values it is given
	/// through update(Object), gives Typed through update() and counts onDataNotify; every
	/// other member does nothing.
	/// </summary>
	public class BoundComponent : RealProxy, AlraviaDataBoundInterface
	{
		public readonly List<object> Updates = new List<object>();
		public int Notifications;
		public object Typed;
		private bool notify = true;

		public BoundComponent() : base(typeof(AlraviaComponentObjectInterface))
		{
		}

		public AlraviaComponentObjectInterface getComponentObjectInterface()
		{
			return (AlraviaComponentObjectInterface) GetTransparentProxy();
		}

		public bool getDataNotify()
		{
			return notify;
		}

		public void setDataNotify(bool b)
		{
			notify = b;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage) msg;
			if (call.MethodName == "update" && call.ArgCount == 1)
				Updates.Add(call.GetArg(0));
			if (call.MethodName == "onDataNotify")
				Notifications++;
			Type type = ((System.Reflection.MethodInfo) call.MethodBase).ReturnType;
			object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
			if (call.MethodName == "update" && call.ArgCount == 0)
				result = Typed;
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}
	}
}

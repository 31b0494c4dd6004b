using System;
using System.Collections.Generic;
using ICallable = Boo.Lang.ICallable;

namespace CompilerGenerated
{
	/// <summary>
	/// Callable around a (count, partners) handler, as PartnerModel.CallAllListByQuest calls it:
	/// {count, list} on success, {data} (the reply) on failure. A first argument that is not an
	/// int reaches the handler as 0, and a missing or other second argument as null, so the
	/// failure reads as an empty result.
	/// </summary>
	public class qs : ICallable
	{
		private readonly Action<int, List<PartnerModel.HelpablePartner>> action;

		public qs(Action<int, List<PartnerModel.HelpablePartner>> action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			int count = (args != null && args.Length > 0 && args[0] is int) ? (int)args[0] : 0;
			List<PartnerModel.HelpablePartner> partners = (args != null && args.Length > 1) ? args[1] as List<PartnerModel.HelpablePartner> : null;
			action(count, partners);
			return null;
		}
	}
}

using System;
using System.Collections.Generic;

namespace CompilerGenerated
{
	/// <summary>
	/// Callable around a (count, partners) handler, as PartnerModel.CallAllListByQuest calls it:
	/// {count, list} on success, {data} (the reply) on failure, which CallableAction passes on as
	/// 0 and null, an empty result.
	/// </summary>
	public class qs : CallableAction<int, List<PartnerModel.HelpablePartner>>
	{
		public qs(Action<int, List<PartnerModel.HelpablePartner>> action) : base(action)
		{
		}
	}
}

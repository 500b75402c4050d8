using System.Collections.Generic;

namespace GuildData
{
	/// <summary>
	/// A guild's four policies, each kept as the index of its text in the matching table. The
	/// tables are what the policy drop-down lists show; the server sends and takes the indexes.
	/// </summary>
	public class GuildPolicyData
	{
		// 仲良し大歓迎 / 一緒に戦う / さすが十天衆 / わいわいチャット
		public static List<LocalizeText> policyParamText = Texts("GLD_POLICY_PARAM_", 3);
		public static List<LocalizeText> policyBattleText = Texts("GLD_POLICY_BATTLE_", 3);
		public static List<LocalizeText> policyTensText = Texts("GLD_POLICY_TENS_", 3);
		public static List<LocalizeText> policyChatText = Texts("GLD_POLICY_CHAT_", 3);

		public int policyParam;
		public int policyBattle;
		public int policyTension;
		public int policyChat;

		static List<LocalizeText> Texts(string key, int count)
		{
			List<LocalizeText> list = new List<LocalizeText>();
			for (int i = 0; i < count; i++)
			{
				list.Add(new LocalizeText(key + i));
			}
			return list;
		}

		// The text of an index; an index outside the table gives an empty string.
		static string Text(List<LocalizeText> table, int index)
		{
			return (index >= 0 && index < table.Count) ? table[index].ToString() : string.Empty;
		}

		// The index of a text; a text not in the table keeps the current value.
		static int Value(List<LocalizeText> table, string text, int current)
		{
			int index = table.FindIndex(t => t.ToString() == text);
			return index < 0 ? current : index;
		}

		public string GetPolicyParamText() { return Text(policyParamText, policyParam); }
		public string GetPolicyBattleText() { return Text(policyBattleText, policyBattle); }
		public string GetPolicyTensText() { return Text(policyTensText, policyTension); }
		public string GetPolicyChatText() { return Text(policyChatText, policyChat); }

		public int GetPolicyParamValue(string text) { return Value(policyParamText, text, policyParam); }
		public int GetPolicyBattleValue(string text) { return Value(policyBattleText, text, policyBattle); }
		public int GetPolicyTensValue(string text) { return Value(policyTensText, text, policyTension); }
		public int GetPolicyChatValue(string text) { return Value(policyChatText, text, policyChat); }
	}
}

/*
 * Carries what the quest result screen needs to start: quest type, chapter, party and support
 * user. It can be filled from a special play, from a raw dictionary or from a boss boot parameter,
 * or left at its defaults. chapterId starts at 1 and keeps that value when the dictionary has no
 * "qcid".
 */
using System.Collections.Generic;
using QuestData;

namespace QuestData
{
	public class QuestResultBootParam
	{
		public QUESTTYPE qType;

		public Party party;

		public int chapterId = 1;

		public IDictionary<string, object> party_org;

		public SupportUser support;

		public PlayBoss bossData;

		public bool isRetireOnSpecial;

		public QuestResult.OnFinishedCallback onFinished;

		public QuestResultBootParam(Play data)
		{
			chapterId = data.chapterId;
			// A Play always yields a SPECIAL result type, whatever its content.
			qType = QUESTTYPE.SPECIAL;
			party = data.party;
		}

		public QuestResultBootParam(IDictionary<string, object> data)
		{
			if (data.TryGetValue("qcid", out var value))
			{
				chapterId = int.Parse(value.ToString());
			}
			if (data.TryGetValue("qtype", out value))
			{
				qType = (QUESTTYPE)int.Parse(value.ToString());
			}
			if (data.TryGetValue("party", out value))
			{
				// On this path the party stays a raw dictionary in party_org, and party is left
				// null.
				party_org = value as IDictionary<string, object>;
			}
		}

		public QuestResultBootParam(QuestBossBootParam bootParam)
		{
			chapterId = bootParam.chapterId;
			qType = bootParam.qType;
			party = bootParam.party;
			support = bootParam.support;
		}

		public QuestResultBootParam()
		{
		}
	}
}

/*
 * Wraps a master character as icon data, copying its id, attribute and rarity.
 */
using System;

namespace SkillDetailData
{
  public class Char : CharacterIconBase.Data
  {
    public MasterData.Character master;

    public Char(MasterData.Character ch) {
      master = ch;
      mid = ch.id;
      attr = ch.attr;
      rare = ch.rare;
    }
  }
}

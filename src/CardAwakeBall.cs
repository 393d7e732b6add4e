/*
 * Picks the atlas sprite for an awakening-skill ball. The name is built as "awake_", a type stem,
 * optional attribute letters, then "on" or "off", each segment followed by "_" except the last;
 * unknown types or attributes, or names missing from the atlas, fall back to the generic ball.
 */
using UnityEngine;

public class CardAwakeBall : MonoBehaviour 
{
    private const string prefix = "awake_";
    private const string unknownBallName = "hanyou";

    [SerializeField]
    private exSprite sprite;

    /// <summary>
    /// Indexed directly by awakeSkill.type, so the order must match the SkillData.AwakeType values;
    /// any type at or past the end uses the generic ball.
    /// </summary>
    private readonly string[] awakeBallNames = {
    "atack", "hp", "cost", "skill", "panel", "konjou", "zokuseigard", "zokuseiatack", "zokuseihp"
  };

    public void SetBall(SkillData awakeSkill, bool isOn)
    {
        string ballName = prefix;
        bool isUnknown = false;
        if (awakeSkill.type < awakeBallNames.Length)
        {
            ballName += awakeBallNames[awakeSkill.type] + "_";

            switch ((SkillData.AwakeType)awakeSkill.type)
            {
                case SkillData.AwakeType.PartyAttackUp:
                case SkillData.AwakeType.PartyHealthUp:
                    // These types add the fire, water or thunder letter only when on; off balls
                    // use the type name alone.
                    if (isOn)
                    {
                        if ( string.IsNullOrEmpty( GetAttrName(awakeSkill) ) == false)
                        {
                            ballName += GetAttrName(awakeSkill) + "_";
                        }
                        else
                        {
                            isUnknown = true;
                        }
                    }
                    break;
                case SkillData.AwakeType.PanelColor:
                    // Always adds the letter; with no attribute the name gets an empty segment and
                    // then depends on the atlas fallback below.
                    ballName += GetAttrName(awakeSkill) + "_";
                    break;
                case SkillData.AwakeType.Guard:
                    // Reads attribute bits from param2, so several letters can be combined.
                    if (string.IsNullOrEmpty(GetAttrName(awakeSkill.param2)) == false)
                    {
                        ballName += GetAttrName(awakeSkill.param2) + "_";
                    }
                    else
                    {
                        isUnknown = true;
                    }
                    break;
            }
        }
        else
        {
            isUnknown = true;
        }

        if (isUnknown)
        {
            ballName = "awake_" + unknownBallName + "_";
        }

        ballName += isOn ? "on" : "off";

        exAtlas atlas = sprite.atlas;
        int index = sprite.atlas.GetIndexByName(ballName);

        // A negative index means the atlas has no such name, so the generic sprite with the same
        // on/off state is used.
        if ( index < 0 )
        {
            ballName = "awake_" + unknownBallName + "_";

            ballName += isOn ? "on" : "off";
            index = sprite.atlas.GetIndexByName( ballName );
        }

        sprite.SetSprite(atlas, index, false);
        sprite.Commit();
    }

    private string GetAttrName(SkillData skill)
    {

        // Returns one letter, checked in the order fire, water, thunder; the first positive value
        // wins.
        if (skill.fire > 0)
        {
            return "f";
        }
        else if (skill.water > 0)
        {
            return "w";
        }
        else if (skill.thunder > 0)
        {
            return "t";
        }

        return string.Empty;
    }

    private string GetAttrName(int attr)
    {
        // Bit 0 adds f, bit 1 adds w and bit 2 adds t, in that order: 5 gives "ft", and 0 gives an
        // empty string.
        string attrStr = string.Empty;

        if ((attr & (1 << 0)) > 0)
        {
            attrStr += "f";
        }
        if ((attr & (1 << 1)) > 0)
        {
            attrStr += "w";
        }
        if ((attr & (1 << 2)) > 0)
        {
            attrStr += "t";
        }

        return attrStr;
    }
}

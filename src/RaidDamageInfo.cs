/*
 * Holds one hit's type, attribute, damage and stun as ints that round-trip through a JSON object
 * under one-letter keys. Separately, SimulateAttack predicts the hits the active cards for a panel
 * attribute would deal to the first enemy. It copies each card into a CardStatus and, when answer
 * skills count, runs one pass for each card's own skill and a second for support skills that boost
 * attack or HP. A final pass turns each card's attackNum into that many Damage entries, via
 * Card.CalculateFinalDamage and the enemy's buff adjustment.
 */
using UnityEngine;

public class RaidDamageInfo
{
    public enum Type
    {
        None,
        Normal,
        Poison,
        AttrNoneAttack,
        PercentageAttack,
    }

    const string TYPEKEY = "t";
    const string ATTRKEY = "a";
    const string DAMAGEKEY = "d";
    const string STUNKEY = "s";

    public int type;
    public int attr;

    public int damage;
    public int stun;

    public JSONObject Serialize()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

        json.AddField(TYPEKEY , type);
        json.AddField(ATTRKEY, attr);
        json.AddField(DAMAGEKEY, damage);
        json.AddField(STUNKEY, stun);

        return json;
    }

    public void Deserialize(JSONObject json)
    {
        type = json.GetInt(TYPEKEY);
        // attr alone passes -1 to GetInt as a second argument; the other three fields use the
        // single-argument form.
        attr = json.GetInt(ATTRKEY, -1);
        damage = json.GetInt(DAMAGEKEY);
        stun = json.GetInt(STUNKEY);
    }
}

public class RaidDamageSimulator
{
    public class Damage
    {
        public int attr;
        public int damage;
    }

    /// <summary>
    /// Scratch state per card for one simulation. seed is an int copy of attackSeed, passed by ref
    /// on each hit, so a card's successive hits advance this copy rather than card.attackSeed.
    /// </summary>
    class CardStatus
    {
        public int hp;
        public int seed;

        public int atkUpValueAS;
        public float atkUpPercentageAS;

        public int atkUpValueSS;
        public float atkUpPercentageSS;

        public Card.AttackType attackType;
        public int attackNum;
        public int targetCount;
    }

    public RaidDamageSimulator()
    {
    }

    public Damage[] SimulateAttack(bool isValidAS, int comboNum, int panelAttr)
    {
        var enemy = EnemyManager.GetInstance().enemys[0];
        var cards = DeckManager.GetInstance().GetActiveCardList(panelAttr);
        var simulator = new CardStatus[cards.Count];
        var list = new System.Collections.Generic.List<Damage>();

        Debug.Log("###### GetActiveCardList : "+cards.Count);

        for (int i = 0; i < cards.Count; ++i)
        {
            var card = cards[i];
            var cs = new CardStatus();

            cs.hp = (int)card.param.currentHp;
            cs.seed = card.attackSeed;
            // Defaults before skills: one hit on one target, so a card whose skill does not fire
            // yields exactly one Damage entry.
            cs.attackType = Card.AttackType.Single;
            cs.attackNum = 1;
            cs.targetCount = 1;

            simulator[i] = cs;
        }

        if (isValidAS)
        {
            // 回答スキル
            for (int i = 0; i < cards.Count; ++i)
            {
                var card = cards[i];
                var ss = simulator[i];

                if (!card.CanInvokeAnswerSkill(comboNum))
                {
                    continue;
                }

                int attackUpValue;
                float attackUpPercentage;
                Card.AttackType attackType;
                int attackNum;
                int targetCount;
                card.CalculateAnswerSkillParams(out attackUpPercentage, out attackUpValue, out attackType, out attackNum, out targetCount);

                // Boosts add to the totals, while the attack shape is overwritten; e.g. attackNum
                // 3 makes this card yield three entries in the final loop.
                ss.atkUpValueAS += attackUpValue;
                ss.atkUpPercentageAS += attackUpPercentage;
                ss.attackType = attackType;
                ss.attackNum = attackNum;
                ss.targetCount = targetCount;
            }

            // The support pass runs after all own-skill boosts, over cards whose skill fires; a
            // receiving card gains boosts even if its own skill does not fire.
            for (int i = 0; i < cards.Count; ++i)
            {
                var card = cards[i];
                var ss = simulator[i];

                if (!card.CanInvokeAnswerSkill(comboNum))
                {
                    continue;
                }

                float attackRate;
                int attackUpValue;
                int hpRateOrValue;
                int hpEffect;
                int target;
                int attributes;
                card.CalculateSupportAnswerSkillParam(comboNum, out attackRate, out attackUpValue, out hpEffect, out hpRateOrValue, out target, out attributes);

                if (attackRate > 0f || attackUpValue > 0)
                {
                    // Attack support applies only when target is 1, and it includes the caster
                    // whenever the caster's attribute matches.
                    if (target == 1)
                    {
                        for (int j = 0; j < cards.Count; ++j)
                        {
                            var c2 = cards[j];
                            var ss2 = simulator[j];

                            if(Utils.ContainsAttr(attributes, c2.param.attr))
                            {
                                ss2.atkUpPercentageAS += attackRate;
                                ss2.atkUpValueAS += attackUpValue;
                            }
                        }
                    }
                }

                if (hpRateOrValue > 0)
                {
                    if (target == 0)
                    {
                        int hp = hpRateOrValue;
                        // hpEffect 1 makes the value a percentage of health, multiplied first and
                        // then integer-divided: health 1999 and 15 give 29985 / 100 = 299; any
                        // other hpEffect adds 15 flat.
                        if (hpEffect == 1)
                        {
                            hp = (int)card.param.health * hp / 100;
                        }
                        ss.hp += hp;
                    }
                    else if (target == 1)
                    {
                        for (int j = 0; j < cards.Count; ++j)
                        {
                            var c2 = cards[j];
                            var ss2 = simulator[j];

                            if (Utils.ContainsAttr(attributes, c2.param.attr))
                            {
                                int hp = hpRateOrValue;
                                if (hpEffect == 1)
                                {
                                    hp = (int)c2.param.health * hp / 100;
                                }
                                ss2.hp += hp;
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < cards.Count; ++i)
        {
            var card = cards[i];
            var ss = simulator[i];

            // One entry per hit, grouped by card in card order; e.g. attackNum 3 and 1 give A, A,
            // A, B, and zero or less adds nothing.
            for (int k = 0; k < ss.attackNum; ++k)
            {
                bool valid = isValidAS;

                if (!card.CanInvokeAnswerSkill(comboNum))
                {
                    valid = false;
                }

                var damage = new RaidDamageSimulator.Damage();

                damage.attr = card.GetAttr();
                // Uses the HP after support heals and the summed boosts, and the result is then
                // adjusted by the enemy's buff for this attribute.
                var attack = card.CalculateFinalDamage(enemy, isValidAS, comboNum, ss.hp, ss.targetCount, ss.atkUpPercentageAS, ss.atkUpValueAS, ref ss.seed);

                damage.damage = enemy.FixDamageWithBuff(attack, damage.attr);

                list.Add(damage);
            }
        }

        return list.ToArray();
    }
}

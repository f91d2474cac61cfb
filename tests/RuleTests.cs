/*
 * Checks rules that records derive from their stored numbers: Item target scope and occasion
 * flags, the two halves of unlocks, skill effect flags and their description text, enemy stat
 * lookup and action text, and equipment slots. It also covers MyTone colour conversions and Table
 * and ShortTable indexing. Every record is built directly with object initializers, with no files
 * or game host.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RPG;
using Xunit;

public class RuleTests
{
    [Fact]
    public void Records_answer_their_rules()
    {
        // Scope 1 is a single opponent that needs a target choice, 8 is all friends without a
        // choice, 5 is two random targets and 17 is all friend summons. Scopes 9, 11, 3, 6 and 15
        // each set one more flag, and a new Item starts at scope 7.
        var item = new Item { scope = 1 };
        Assert.Equal(new[] { true, true, true, false, false }, new[] { item.for_opponent, item.for_one, item.need_selection, item.for_friend, item.for_all });
        item.scope = 8;
        Assert.Equal(new[] { true, true, false }, new[] { item.for_friend, item.for_all, item.need_selection });
        item.scope = 5;
        Assert.Equal(new[] { true, true, false }, new[] { item.for_two, item.for_random, item.for_one });
        item.scope = 17;
        Assert.Equal(new[] { true, true, true, false }, new[] { item.for_friend, item.for_friend_summon, item.for_all_summons, item.is_summon });
        Assert.True(new Item { scope = 9 }.for_dead_friend && new Item { scope = 11 }.for_user && new Item { scope = 3 }.dual && new Item { scope = 6 }.for_three);
        Assert.True(new Item { scope = 15 }.is_summon);
        // Occasion 0 allows battle and menu, 1 battle only, 3 neither.
        Assert.Equal(new[] { true, true }, new[] { item.battle_ok, item.menu_ok });
        item.occasion = 1;
        Assert.Equal(new[] { true, false }, new[] { item.battle_ok, item.menu_ok });
        item.occasion = 3;
        Assert.Equal(new[] { false, false }, new[] { item.battle_ok, item.menu_ok });
        Assert.Equal(7, new Item().scope);

        // A negative unlocks such as -1005 yields costume 5 and no battleback, and a positive one
        // is the battleback id. -1000 and 1000 unlock nothing.
        Assert.Equal(new[] { 5, 0 }, new[] { new Item { unlocks = -1005 }.unlocked_costume, new Item { unlocks = -1005 }.unlocked_battleback });
        Assert.Equal(new[] { 0, 12 }, new[] { new Item { unlocks = 12 }.unlocked_costume, new Item { unlocks = 12 }.unlocked_battleback });
        Assert.Equal(new[] { 0, 0 }, new[] { new Item { unlocks = -1000 }.unlocked_costume, new Item { unlocks = 1000 }.unlocked_battleback });

        // In the effect string the flags select descriptions d2 and d11, then the tags follow.
        // fire is replaced through the dictionary, ice has no entry and stays as it is, and
        // autoCast is left out.
        var skill = new Skill { SpecialEffect = SkillSpecialEffect.NoHate | SkillSpecialEffect.Encore, slot = 1, trigger = new[] { 0, 1 }, tags = new[] { "autoCast", "fire", "ice" } };
        Assert.True(skill.no_hate && skill.isPassive && skill.triggered_by_targeting);
        Assert.False(new Skill { SpecialEffect = SkillSpecialEffect.OneUse }.no_hate);
        var descriptions = Enumerable.Range(0, 12).Select(i => "d" + i).ToArray();
        Assert.Equal("d2,d11,Fire!,ice", skill.make_specialeffect_str(descriptions, new Dictionary<string, string> { { "fire", "Fire!" } }));
        // A skill named - EMPTY - with id 0 and a default skill both count as empty.
        Assert.True(new Skill(" - EMPTY - ", 0).isEmptySkill() && new Skill().isEmptySkill());
        Assert.False(new Skill("Fire", 3).isEmptySkill());

        var enemy = new Enemy { might = 2, luck = 3, charisma = 4, skill = 5, health = 6, constitution = 7, reflex = 8, agility = 9 };
        // GetChar returns the eight stats in the order listed and -1 past them. A default Action
        // prints rating 5 and conditions 0,0,100 on both sides.
        Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 9, -1 }, Enumerable.Range(0, 9).Select(enemy.GetChar));
        Assert.Equal("rate 5 do Skill(3) if (0,0,100|0,0,100)", new Enemy.Action { kind = 1, skill_id = 3 }.ToString());
        Assert.Equal("rate 2 do Basic(1) if (1,2,3|4,5,6)", new Enemy.Action { basic = 1, rating = 2, condition_type = 1, condition_param1 = 2, condition_param2 = 3, condition_type_Target = 4, condition_param1_Target = 5, condition_param2_Target = 6 }.ToString());

        // A weapon goes to slot 0 even with kind 3, while armor kind 2 goes to slot 3.
        Assert.Equal(0, new Weapon { kind = 3 }.equip_slot);
        Assert.Equal(3, new Armor { kind = 2 }.equip_slot);
    }

    [Fact]
    public void Tones_split_and_scale_their_colours()
    {
        Color plus, minus;
        // Positive channels go to plus, and negative ones go to minus as magnitudes.
        new MyTone(64, -32, 0, 0).toColors(out plus, out minus);
        Assert.Equal(new Color(64, 0, 0, 255), plus);
        Assert.Equal(new Color(0, 32, 0, 255), minus);
        new MyTone(0, 0, 0, 50).toColors(out plus, out minus);
        Assert.Equal(new[] { 0, 0 }, new int[] { plus.A, minus.A });

        // The expected multipliers fit (c − max(0, largest channel)) / 256 + 1 per channel. For
        // (128, 64, 0) that gives 1, 0.75 and 0.5; for the all-negative (-64, -128, -32) it gives
        // 0.75, 0.5 and 0.875.
        Assert.Equal(Vector4.One, new MyTone(10, 10, 10, 0).toAlphaMultiplyColor());
        Assert.Equal(new Vector4(0.75f, 0.75f, 0.75f, 1), new MyTone(-64, -64, -64, 0).toAlphaMultiplyColor());
        Assert.Equal(new Vector4(1, 0.75f, 0.5f, 1), new MyTone(128, 64, 0, 0).toAlphaMultiplyColor());
        Assert.Equal(new Vector4(0.75f, 0.5f, 0.25f, 1), new MyTone(-64, -128, -192, 0).toAlphaMultiplyColor());
        Assert.Equal(new Vector4(0.5f, 1, 0.75f, 1), new MyTone(0, 128, 64, 0).toAlphaMultiplyColor());
        Assert.Equal(new Vector4(0.5f, 0.75f, 1, 1), new MyTone(0, 64, 128, 0).toAlphaMultiplyColor());
        Assert.Equal(new Vector4(0.75f, 0.5f, 0.875f, 1), new MyTone(-64, -128, -32, 0).toAlphaMultiplyColor());

        // Only explicit zeros count as default; a parameterless MyTone does not.
        Assert.True(new MyTone(0, 0, 0, 0).isDefault);
        Assert.False(new MyTone().isDefault);
        Assert.True(new MyTone(1, 2, 3, 4).Equals(new MyTone(1, 2, 3, 4)));
        Assert.False(new MyTone(1, 2, 3, 4).Equals(new MyTone(1, 2, 3, 5)));
        // ToVector4 divides each component by 255.
        Assert.Equal(new Vector4(1, 0, 0.5f, 1), new MyTone(255, 0, 127.5f, 255).ToVector4());
    }

    [Fact]
    public void Tables_index_in_three_dimensions_and_drop_what_is_out_of_range()
    {
        var table = new Table(2, 3);
        // Cells are laid out x first: [1, 2, 0] in a 2-wide table is 1 + 2 × 2 = 5. Writing x = 2
        // is dropped, and reading y = 3 gives -1. The copy owns its own data. Narrowed to
        // ShortTable, 70000 becomes 70000 − 65536 = 4464.
        table[1, 2, 0] = 70000;
        Assert.Equal(70000, table.data[5]);
        table[2, 0, 0] = 9;
        Assert.Equal(-1, table[0, 3, 0]);
        Assert.DoesNotContain(9, table.data);
        var copy = new Table(table);
        copy[0, 0, 0] = 4;
        Assert.Equal(0, table[0, 0, 0]);
        Assert.Equal((short)4464, table.ToShortTable()[1, 2, 0]);

        var shorts = new ShortTable(4, 3, 2);
        // [1, 2, 1] in 4 × 3 × 2 is 1 + 2 × 4 + 1 × 12 = 21. A first upper bound of 2 finds the
        // cell at x = 1 but a bound of 1 misses it, so that bound is exclusive.
        shorts[1, 2, 1] = 7;
        Assert.Equal(7, shorts.data[21]);
        Assert.Equal(-1, shorts[4, 0, 0]);
        Assert.True(shorts.test(0, 2, 0, 3, 0, 2, x => x == 7));
        Assert.False(shorts.test(0, 1, 0, 3, 0, 2, x => x == 7));

        // A hand-written stream of three ints followed by two cell values reads back as data {7,
        // 8}.
        var odd = new Table(RecordTests.Written(bw => { bw.Write(2); bw.Write(1); bw.Write(1); bw.Write(7); bw.Write(8); }));
        Assert.Equal(new[] { 7, 8 }, odd.data);

        // FindIndex returns -1 when nothing matches. LimitLength cuts to the limit and, with true,
        // appends .., leaving shorter strings unchanged.
        Assert.Equal(1, new[] { "a", "b" }.FindIndex(x => x == "b"));
        Assert.Equal(-1, new string[0].FindIndex(x => x == "b"));
        Assert.Equal("abcde", "abcdefg".LimitLength(5));
        Assert.Equal("abcde..", "abcdefg".LimitLength(5, true));
        Assert.Equal("abc", "abc".LimitLength(5, true));
    }
}

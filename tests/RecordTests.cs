/*
 * Round-trip and parsing tests for the game's data records. Each record is written with
 * binary_write into a memory stream by Written. It is read back through a reader constructor,
 * binary_read or LoadArray, then compared field by field with AssertSameFields. RoundTrip also
 * builds a two-element array stream in the layout LoadArray reads, with or without per-slot
 * presence flags. The other tests feed text rows and clip definitions to the constructors and to
 * Animations, and sample Dist ranges many times to check their spread. Animations.init replaces
 * the tables that Parse looks names up in, so the third test depends on the order of its own init
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using RPG;
using Xunit;

public class RecordTests
{
    /// <summary>
    /// Returns a reader over whatever the action wrote. Flush pushes any bytes the writer still
    /// holds into the stream, and rewinding to position 0 makes the reader start at the first byte;
    /// without either step the reader would see a short or empty stream. The other test classes
    /// reuse it to hand-build streams.
    /// </summary>
    public static BinaryReader Written(Action<BinaryWriter> write)
    {
        var ms = new MemoryStream();
        var bw = new BinaryWriter(ms);
        write(bw);
        bw.Flush();
        ms.Position = 0;
        return new BinaryReader(ms);
    }

    /// <summary>
    /// Compares every public field, through nested records, arrays and lists.
    /// </summary>
    public static void AssertSameFields(object expected, object actual)
    {
        // Nulls, strings and value types end the recursion with a plain equality check, so null
        // against non-null fails here. Strings are caught before the IEnumerable branch, which
        // would otherwise take them apart char by char.
        if (expected == null || actual == null || expected is string || expected.GetType().IsValueType)
        {
            Assert.Equal(expected, actual);
            return;
        }
        // Exact runtime types must match, so a derived object never passes for its base type.
        Assert.Equal(expected.GetType(), actual.GetType());
        // Collections are compared by count and then element by element in enumeration order. This
        // includes dictionaries, whose entries are KeyValuePair structs and so compare by plain
        // equality.
        if (expected is IEnumerable items)
        {
            var left = items.Cast<object>().ToList();
            var right = ((IEnumerable)actual).Cast<object>().ToList();
            Assert.Equal(left.Count, right.Count);
            for (int i = 0; i < left.Count; i++)
                AssertSameFields(left[i], right[i]);
            return;
        }
        // Only public instance fields are walked. Properties and private state are not compared,
        // so a value kept only there can differ without failing.
        foreach (var field in expected.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            AssertSameFields(field.GetValue(expected), field.GetValue(actual));
    }

    /// <summary>
    /// Writes the record, reads it back, and reads an array of two: with presence flags the first
    /// slot is absent and stays null.
    /// </summary>
    static void RoundTrip<T>(T record, Func<BinaryReader, T> read, Func<BinaryReader, T[]> loadArray = null, bool flags = false) where T : IBinarizable
    {
        // First check: a single record written and then read by the supplied function.
        AssertSameFields(record, read(Written(record.binary_write)));
        if (loadArray == null)
            return;
        // The array stream starts with the count 2. In flag mode the first slot is only a false
        // flag with no record, and the second is a true flag followed by the record. Otherwise the
        // record is written twice without flags.
        var array = loadArray(Written(bw =>
        {
            bw.Write(2);
            if (flags)
                bw.Write(false);
            else
                record.binary_write(bw);
            if (flags)
                bw.Write(true);
            record.binary_write(bw);
        }));
        Assert.Equal(2, array.Length);
        // In flag mode the absent slot must come back as default(T), which is null for a class.
        AssertSameFields(flags ? default(T) : record, array[0]);
        AssertSameFields(record, array[1]);
    }

    /// <summary>
    /// For records that have a parameterless constructor and are filled by binary_read rather than
    /// by a reader constructor.
    /// </summary>
    static T Read<T>(BinaryReader br) where T : IBinarizable, new()
    {
        var record = new T();
        record.binary_read(br);
        return record;
    }

    /// <summary>
    /// Every command gets indent 1, so round trips also cover a nonzero indent.
    /// </summary>
    static EventCommand Command(int code, params string[] parameters)
    {
        return new EventCommand { code = code, indent = 1, parameters = parameters };
    }

    [Fact]
    public void Records_written_and_read_back_give_the_same_values()
    {
        // Shared id sets, one with two ids, one with one and one empty, so records also round-trip
        // a zero-length array.
        var sets = new { e = new[] { 1, 2 }, plus = new[] { 3 }, minus = new int[0] };
        RoundTrip(new Actor { id = 4, name = "Ralph", face_name = "Hero", two_swords_style = true }, br => new Actor(br), Actor.LoadArray);
        RoundTrip(new Class { id = 2, weapon_set = new[] { 1, 5 }, learnings = new[] { new Learning { level = 3, skill_id = 9 } } }, br => new Class(br), Class.LoadArray);
        RoundTrip(new Item { id = 1, name = "Potion", element_set = sets.e, plus_state_set = sets.plus, minus_state_set = sets.minus, unlocks = -1005, variance = 2.5f }, br => new Item(br), Item.LoadArray);
        // From here on, a true last argument makes the array stream carry presence flags for that
        // record's LoadArray.
        RoundTrip(new Weapon { id = 3, element_set = sets.e, state_set = sets.plus, animation_effect = "Slash", price = 40 }, br => new Weapon(br), Weapon.LoadArray, true);
        RoundTrip(new Armor { id = 5, kind = 2, element_set = sets.minus, state_set = sets.e }, br => new Armor(br), Armor.LoadArray, true);
        RoundTrip(new Perk { rank_level = 2, effects = new[] { new Perk.PerkEffect { type = Perk.EffectType.MPtoHP, parameters = new[] { 1, 2 } } } }, br => new Perk(br));
        var skill = new Skill { name = "Fire", trigger = new[] { 0, 1 }, tags = new[] { "hot" }, tagtest = "", animation_aperture = "a", animation_effect = "b", element_set = sets.e, plus_state_set = sets.plus, minus_state_set = sets.minus, SpecialEffect = SkillSpecialEffect.Encore, auto_cast = new Enemy.Action { kind = 1, skill_id = 7 } };
        RoundTrip(skill, br => new Skill(br), Skill.LoadArray, true);
        var enemy = new Enemy { id = 12, name = "Slime", state_resists = sets.e, actions = new[] { new Enemy.Action { rating = 9 } }, drop_items = new[] { new Enemy.DropItem { item_id = 4 } }, tags = new List<string> { "boss" }, level = 3 };
        RoundTrip(enemy, br => new Enemy(br), Enemy.LoadArray, true);
        // binary_clone must give an equal copy both of a filled enemy and of a freshly constructed
        // one.
        AssertSameFields(enemy, enemy.binary_clone());
        AssertSameFields(new Enemy(), new Enemy().binary_clone());
        RoundTrip(new State { id = 6, parameters = sets.e, element_set = sets.plus, state_set = sets.minus, battle_only = false, particle_id = 8 }, br => new State(br), State.LoadArray, true);
        var page = new Page { span = 1, list = new[] { Command(101, "7", "Hello") } };
        RoundTrip(new Troop { id = 8, members = new[] { new Member { enemy_id = 2, immortal = true } }, pages = new[] { page } }, br => new Troop(br), Troop.LoadArray);
        // The SE is built from an AudioFile's own written bytes, so the sound is read through the
        // SE reader constructor.
        var timing = new Timing { frame = 2, SE = new SE(Written(new AudioFile("Hit", 80, 120).binary_write)) };
        RoundTrip(new Animation { id = 9, frames = new[] { new Frame { cell_max = 2, cell_data = new Table(2, 8) } }, timings = new[] { timing } }, br => new Animation(br), Animation.LoadArray);
        // An Animation with no frames or timings must also survive a write and read.
        RoundTrip(new Animation(), br => new Animation(br));
        RoundTrip(new CommonEvent { id = 10, list = new[] { Command(355, "true", "1.5") } }, br => new CommonEvent(br), CommonEvent.LoadArray);
        RoundTrip(new Area { id = 11, rect = new Rectangle(1, 2, 3, 4), encounter_list = sets.e }, br => new Area(br), Area.LoadArray);
        // Eight numeric columns followed by three ';'-separated id sets, the last one empty.
        RoundTrip(new SkillRank(new Queue<string>(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "1;2", "3;-4", "" })), br => new SkillRank(br));
        RoundTrip(new Secret("3,12,5,7,0,1,40"), Read<Secret>);
        RoundTrip(new BattleClip(new[] { "Combo", "Slash", "Hit" }), br => new BattleClip(br), BattleClip.LoadArray, true);
        RoundTrip(new BattleGraphics(new[] { "Slime", "1;2", "", "3;4", "0.5;2" }), Read<BattleGraphics>);
        var animationEvent = Animations.NewMove(0.5f, 1, new Vector3(1, 2, 3), Vector3.One);
        animationEvent.keyname = "Move";
        RoundTrip(animationEvent, Read<AnimationEvent>, AnimationEvent.LoadArray, true);
        RoundTrip(new Particle_Generator_Data(ParticleGeneratorType.Fixed, new Dist(1, 2), new Dist(3, 0), Dist.Parse("4+-1"), new Dist(90, 10), new Dist(0.5f, 0)) { name = "Sparks" }, Read<Particle_Generator_Data>);
        RoundTrip(new Particle_Data(3, Dist.Parse("1-3"), new[] { new Dist(0, 1), new Dist(2, 0) }, new Dist(1, 0), new Dist(-1, 0), 1, 200) { name = "Spark" }, Read<Particle_Data>);
        RoundTrip(new MyTone(10, -20, 30, 40), br => new MyTone(br));
        RoundTrip(new Table(3, 2), br => new Table(br));
        RoundTrip(new ShortTable(2, 3, 2), br => new ShortTable(br));
        // The string arrays include empty strings or are empty themselves, so blank names must
        // survive the round trip.
        var system = new ProjectOne.RPG.System { game_title = "Quest", elements = new[] { "", "Fire" }, switches = new[] { "" }, variables = new string[0], sounds = new[] { new AudioFile("Cursor", 90) } };
        system.terms.gold = "G";
        RoundTrip(system, br => new ProjectOne.RPG.System(br));
        // A default System written and read back must give two empty element names and 20 sounds
        // with empty names and zero volume.
        var blank = new ProjectOne.RPG.System(Written(new ProjectOne.RPG.System().binary_write));
        Assert.Equal(new[] { "", "" }, blank.elements);
        Assert.Equal(20, blank.sounds.Count(sound => sound.name == "" && sound.volume == 0));
        // The reading object is constructed with 0, so the account number 7 must come from the
        // stream.
        var account = new AccountData(7) { username = "player", password = "secret" };
        // The display name is passed raw; its cleaned form after reading is expected to be Player.
        account.displaynameReceived("Player_B001");
        var accountRead = new AccountData(0);
        accountRead.binary_read(Written(account.binary_write));
        AssertSameFields(account, accountRead);
        Assert.Equal(7, accountRead.account_number);
        Assert.Equal("Player", accountRead.displayname_clean);
        var map = new Map(3, 2) { events = new[] { new Event { id = 1, x = 2, pages = new[] { new Event.Page { list = new[] { Command(121, "1", "ON") } } } } } };
        RoundTrip(map, Read<Map>);
        // The value sì carries a non-ASCII letter, so string encoding is covered too.
        RoundTrip(new LocalDictionary { { "yes", "sì" }, { "no", "no" } }, Read<LocalDictionary>);
    }

    [Fact]
    public void Text_rows_give_the_fields_their_comments_describe()
    {
        // A nineteen-column row. The expected times fit start 30 / 60 = 0.5 s and end (30 + 15) /
        // 60 = 0.75 s. End position comes from columns 9 to 11, animation index from column 14,
        // target index from column 16 and zoom from the last two.
        var row = new[] { "Swing", "weaponattack", "30", "15", "hero", "Target", "1", "2", "3", "4", "5", "6", "10", "20", "7", "1.5", "2", "120", "80" };
        var e = new AnimationEvent(row);
        Assert.Equal(EventType.WeaponAttack, e.type);
        Assert.Equal(0.5f, e.startTime);
        Assert.Equal(0.75f, e.endTime);
        Assert.Equal(RelativeTo.Target, e.endPosRelativeTo);
        Assert.Equal(new Vector3(4, 5, 6), e.endPos);
        Assert.Equal(new[] { 7, 2 }, new[] { e.animationIndex, e.targetIndex });
        Assert.Equal(new[] { 120, 80 }, e.zoom);
        // An unreadable start time gives NaN rather than an exception. An unreadable integer in
        // column 14 throws, and so does a row of only ten columns.
        row[2] = "soon";
        Assert.True(float.IsNaN(new AnimationEvent(row).startTime));
        row[14] = "seven";
        Assert.Throws<FormatException>(() => new AnimationEvent(row));
        Assert.Throws<InvalidOperationException>(() => new AnimationEvent(row.Take(10).ToArray()));

        // The first column is the clip name and every further column, empty ones included, is a
        // module; a single-column row gives no modules.
        var clip = new BattleClip(new[] { "Combo", "Slash", "" });
        Assert.Equal("Combo", clip.name);
        Assert.Equal(new[] { "Slash", "" }, clip.modules);
        Assert.Empty(new BattleClip(new[] { "Alone" }).modules);

        // Each position column is two ';'-separated numbers. The empty face column yields the
        // point the test expects instead of failing, but a non-numeric part throws.
        var graphics = new BattleGraphics(new[] { "Slime", "1;2", "", "-3;4", "0.5;2" });
        Assert.Equal(new Point(1, 2), graphics.PointerPosition);
        Assert.Equal(new Point(15, 12), graphics.FacePosition);
        Assert.Equal(new Point(-3, 4), graphics.ShadowCenter);
        Assert.Equal(new Vector2(0.5f, 2), graphics.ShadowScale);
        Assert.Throws<FormatException>(() => new BattleGraphics(new[] { "Slime", "x;2", "", "", "" }));

        // The eighth value becomes base_damage. The empty set gives an empty element_set. In
        // 3;-5;0 the non-negative ids go to plus_state_set, and the negative one goes to
        // minus_state_set as 5.
        var rank = new SkillRank(new Queue<string>(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "", "3;-5;0", "1;2" }));
        Assert.Equal(8, rank.base_damage);
        Assert.Empty(rank.element_set);
        Assert.Equal(new[] { 3, 0 }, rank.plus_state_set);
        Assert.Equal(new[] { 5 }, rank.minus_state_set);
        Assert.Throws<FormatException>(() => new SkillRank(new Queue<string>(new[] { "1", "two" })));

        // Secret prints back the text it was parsed from. A non-numeric part becomes 0, and too
        // few parts throw.
        Assert.Equal("3,12,5,7,0,1,40", new Secret("3,12,5,7,0,1,40").ToString());
        Assert.Equal("3,0,5,7,0,1,40", new Secret("3,x,5,7,0,1,40").ToString());
        Assert.Throws<IndexOutOfRangeException>(() => new Secret("3,12"));

        // Dist text forms: a single number, a low-high range written in either order and printed
        // low first, and value+-delta for a normal draw. Two ranges or a word do not parse.
        Assert.Equal("75", Dist.Parse("75").ToString());
        Assert.Equal("-72--14", Dist.Parse("-14--72").ToString());
        var normal = Dist.Parse("-25.5+-4.5");
        Assert.Equal(new[] { -25.5f, 4.5f }, new[] { normal.value, normal.delta });
        Assert.Equal("-25.5+-4.5", normal.ToString());
        Assert.Throws<Exception>(() => Dist.Parse("1-2 3-4"));
        Assert.Throws<FormatException>(() => Dist.Parse("many"));
    }

    [Fact]
    public void Animations_flatten_clips_into_copies_with_their_parameters()
    {
        // Two named events and three clips, with null gaps in both arrays. Strike lists Slash, an
        // empty module and Hit; Combo lists Strike and Hit, so parsing Combo must expand a clip
        // inside a clip.
        var slash = Animations.NewAttack(0, 0.2f, 0, 90);
        slash.keyname = "Slash";
        var hit = Animations.NewDamage(0.2f, RelativeTo.Hero, 2, 1);
        hit.keyname = "Hit";
        Animations.init(new[] { slash, null, hit }, new[] { new BattleClip(new[] { "Strike", "Slash", "", "Hit" }), null, new BattleClip(new[] { "Combo", "Strike", "Hit" }) });

        // Combo flattens to Slash and Hit from Strike, then its own Hit: three events, each a
        // fresh copy. The two Hit entries are therefore separate objects, and none of them is the
        // registered Slash. Text in parentheses, split on ';', becomes the parameters; without
        // parentheses they are null.
        var combo = Animations.Parse("Combo(3;5)");
        Assert.Equal(new[] { 3, 5 }, combo.parameters);
        Assert.Equal(new[] { EventType.WeaponAttack, EventType.DealDamage, EventType.DealDamage }, combo.events.Select(x => x.type));
        Assert.DoesNotContain(slash, combo.events);
        Assert.NotSame(combo.events[1], combo.events[2]);
        AssertSameFields(new AnimationEvent(slash), combo.events[0]);
        Assert.Null(Animations.Parse("Strike").parameters);

        // A new init replaces both tables. A clip naming an event that no longer exists throws
        // MissingMemberException, and an unknown clip throws KeyNotFoundException. Parameters
        // split by ',' instead of ';' throw FormatException.
        Animations.init(new AnimationEvent[0], new[] { new BattleClip(new[] { "Broken", "Nowhere" }), new BattleClip(new[] { "Empty" }) });
        Assert.Throws<MissingMemberException>(() => Animations.Parse("Broken"));
        Assert.Throws<KeyNotFoundException>(() => Animations.Parse("Unknown"));
        Assert.Throws<FormatException>(() => Animations.Parse("Empty(1,2)"));

        // The second argument of NewMove is a duration: start 1 plus 2 gives end 3. Two moves made
        // separately get different names.
        var move = Animations.NewMove(1, 2, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, Vector3.One);
        Assert.Equal(new[] { 1f, 3f }, new[] { move.startTime, move.endTime });
        Assert.NotEqual(move.name, Animations.NewMove(1, Vector3.Zero, Vector3.One).name);
        Assert.Equal(new[] { -1, -1 }, Animations.NewWeaponDisplay(0, 1).zoom);
        Assert.Equal(-4, Animations.NewWeaponThrow(0, 1, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, Vector3.One, 0, 0, 2, 1, new[] { 100, 100 }, 4).damageMultiplier);
    }

    [Fact]
    public void Particle_ranges_draw_inside_the_range_or_around_the_value()
    {
        // Over 2000 draws, rectangular Dist(10, 2) must stay within 10 ± 2 and spread over more
        // than 3 of that 4-wide range. The normal one must average near 10 yet sometimes land
        // outside 8 to 12. A normal draw with delta 0 gives exactly the value.
        var rectangular = new Dist(10, 2);
        var normal = new Dist(10, 2, Dist.DistributionType.normal);
        var draws = Enumerable.Range(0, 2000).Select(i => rectangular.generate()).ToArray();
        Assert.All(draws, x => Assert.InRange(x, 8f, 12f));
        Assert.True(draws.Max() - draws.Min() > 3);
        var normals = Enumerable.Range(0, 2000).Select(i => normal.generate()).ToArray();
        Assert.InRange(normals.Average(), 9.7, 10.3);
        Assert.Contains(normals, x => x < 8 || x > 12);
        Assert.Equal(5f, new Dist(5, 0, Dist.DistributionType.normal).generate());

        // to_rad converts both value and delta, 180 to π and 90 to π/2, and to_grad converts back.
        var rad = new Dist(180, 90).to_rad();
        Assert.Equal(MathHelper.Pi, rad.value, 5);
        Assert.Equal(MathHelper.PiOver2, rad.delta, 5);
        Assert.Equal(90f, rad.to_grad().delta, 3);
    }
}

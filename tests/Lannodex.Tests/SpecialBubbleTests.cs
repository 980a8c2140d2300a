/*
 * Checks the special bubble kinds end to end. Each case turns a compact board string into level
 * JSON and stores it as a test level under a name hashed from its inputs. It then runs the
 * gameplay with a wait, the shots and a final screen command, and compares the board read back
 * from that last screen. Shots are aimed at cell positions found in one shared screen of a minimal
 * level, which Geometry computes once. Each theory puts the rule text in a tuple beside the
 * expected board, so a failure shows which rule broke.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Lannodex.Tests
{
	/// <summary>
	/// The special bubbles' rules, one test per trigger. A board is written as `screen` shows it, rows split by '/':
	/// a colour letter (or '-') with an optional [type,'key':value...] of that kind's level data; '^' stacks a bubble
	/// on the cell before it (a cover or a steel over a bubble). Each case plays its level, takes the shots (col,row
	/// aimed at; 9,3 sticks in the top row apart from the bubbles, only ending a turn) and compares the board after them.
	/// </summary>
	public class SpecialBubbleTests
	{
		/// <summary>
		/// Raw screen of a one-bubble level with no shots, built once and used to turn (col,row)
		/// into aim points. Its own Play call never reads Geometry.Value, because an empty shot
		/// list gives Select nothing to run, so the Lazy never re-enters itself.
		/// </summary>
		static readonly Lazy<string> Geometry = new Lazy<string>(() => Play("b", "b", "", false));

		static string Play(string start, string rows, string shots, bool board = true)
		{
			// The same inputs give the same level name within one run, since string hashes stay
			// fixed inside a process.
			string name = "special" + Math.Abs((start + rows + shots).GetHashCode());
			Game.PutTestLevel(name, Level(start, rows));
			// Builds "wait 4;<shot>;...;screen". Each space-separated "col,row" becomes one shot,
			// and screen comes last so LastScreen sees the board after every shot.
			string commands = string.Join(";", new[] { "wait 4" }.Concat(shots.Split(' ', StringSplitOptions.RemoveEmptyEntries)
				.Select(s => s.Split(',')).Select(s => Game.Shot(Game.Cell(Geometry.Value, int.Parse(s[0]), int.Parse(s[1]))))).Append("screen"));
			using (var game = new Game())
			{
				string output = game.Run("LannodexGameplay", commands, "--testing", "Test/" + name);
				// Any output line starting with Exception fails the case, even when the board
				// happens to match.
				Assert.DoesNotMatch("(?m)^Exception", output);
				string screen = Game.LastScreen(output);
				// Reads rows 0 to 7, drops spaces and trailing dots, then cuts trailing '/'. A
				// board with only "....y" in row 0 gives "....y///////", which is trimmed to
				// "....y". With board false the raw screen is returned, as Geometry needs.
				return board ? string.Join("/", Enumerable.Range(0, 8).Select(r => Game.Row(screen, r).Replace(" ", "").TrimEnd('.'))).TrimEnd('/') : screen;
			}
		}

		static string Level(string start, string rows)
		{
			var cells = rows.Split('/').SelectMany((line, row) =>
			{
				// col restarts at -1 on each line. A plain cell advances it and a '^' cell reuses
				// it, so in "gb^-[12]" the cover sits on column 1 with the b.
				int col = -1;
				// A '.' still advances col before Where drops it, so it only spaces the row.
				// Without brackets the type is 1. Any text after the type number has ' swapped for
				// " and is pasted into bubbleData, so ",'isOn':true" adds an isOn field.
				return Regex.Matches(line, @"(\^?)([.a-z-])(?:\[(\d+)([^\]]*)\])?").Select(m => (m, col: m.Groups[1].Length > 0 ? col : ++col))
					.Where(c => c.m.Groups[2].Value != ".").Select(c => "{\"bubbleType\":" + (c.m.Groups[3].Success ? c.m.Groups[3].Value : "1") +
						",\"bubbleData\":{\"col\":" + c.col + ",\"row\":" + row + ",\"colorMask\":" + Mask(c.m.Groups[2].Value[0]) +
						",\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0" + c.m.Groups[4].Value.Replace('\'', '"') + "}}");
			});
			// Every level has 6 rows and 10 bubbles, and start gives the shooter's queue as colour
			// masks: "rrr" becomes [2,2,2].
			return "{\"rowCount\":6,\"levelSettings\":{\"bubbleCount\":10,\"startingBubbles\":[" + string.Join(",", start.Select(Mask)) +
				"]},\"bubbles\":[" + string.Join(",", cells) + "]}";
		}

		/// <summary>
		/// One bit per colour in the order b,r,g,y,p,t, so b=1, r=2, g=4, y=8, p=16, t=32, while
		/// '-' is colourless (0). '.' never gets here, since Level filters it out.
		/// </summary>
		static int Mask(char colour) => colour == '-' ? 0 : 1 << "brgypt".IndexOf(colour);

		[Theory]
		[InlineData("rainbow pops the group of each neighbour", "rrr", "r-[6]ggy/.g", "0,1", "....y")]
		[InlineData("catnip pops the ring around it", "rrr", "rb-[15]gyyy/gb.gp/.y..p", "2,1", "r...yyy/g..gp/.y..p")]
		[InlineData("vertical strike pops the strip above it", "bbb", "gggggg/.yyyy/..b-[16]b", "3,3", "ggg.gg/.y..y/..b.b/...b")]
		[InlineData("wildcard takes the lander's colour", "rrr", "....gr-[17]g/.....y.y", "6,1", "....g..g/.......y")]
		[InlineData("bird pops", "ggg", "....g-[18]-[18]g/....y.y", "5,1", "....g..g/....ygy")]
		[InlineData("three-way blast fans out up", "bbb", "...ggggg/...yyyy/....bbb/....p-[19,'BlastIndex':0]", "5,4", "...g/...y/....b/....p/.....b")]
		public void TouchedKindsDoTheirRuleBeforeTheLanderMatches(string rule, string start, string rows, string shots, string after)
		{
			Assert.Equal((rule, after), (rule, Play(start, rows, shots)));
		}

		[Theory]
		[InlineData("spike pops the lander", "ggg", "....g-[20]g/....y.y", "5,1", "....g-[20]g/....y.y")]
		[InlineData("retractable spike, when on, pops the lander", "ggg", "....gg[21,'isOn':true]g/....y.y", "5,1", "....gg[21]g/....y.y")]
		[InlineData("prime explode pops the lander and itself", "bbb", "b.yyg-[11]gpp/..yg..gp", "5,1", "b.yyg.gpp/..yg..gp")]
		[InlineData("primed, it also pops two rings", "bbb", "b.yyg-[11,'primed':true]gpp/..yg..gp", "5,1", "b.y.....p/..y....p")]
		[InlineData("cover pops and frees its bubble", "bbb", "b...gb^-[12]g/....y", "5,1", "b...gbg/....yb")]
		[InlineData("vanishing, when off, gives its cell to the lander", "bbb", "b...gbg/.....b[14,'isOn':false,'layer':1]", "5,1", "b...gbg/.....b")]
		[InlineData("yarn ball pops when touched", "rrr", "....g-[22,'direction':1]rr/....y", "5,1", "....g/....y")]
		public void LandedNextToKindsDoTheirRule(string rule, string start, string rows, string shots, string after)
		{
			Assert.Equal((rule, after), (rule, Play(start, rows, shots)));
		}

		[Theory]
		[InlineData("kitty litter takes the popped colour", "rrr", "...grr-[23]g/.......g", "4,1", "...g..r[23]g/.......g")]
		[InlineData("ice takes it and passes it on", "rrr", "...grr-[24]-[24]g/.......g", "4,1", "...g..r[24]r[24]g/.......g")]
		[InlineData("bird flies off without other neighbours", "rrr", "b...rr-[18].-[18]y", "4,1", "b.......-[18]y")]
		[InlineData("cover pops with a neighbour", "rrr", "b...rrg^-[12]", "4,1", "b.....g")]
		public void PoppedNextToKindsDoTheirRule(string rule, string start, string rows, string shots, string after)
		{
			Assert.Equal((rule, after), (rule, Play(start, rows, shots)));
		}

		/// <summary>
		/// Each case takes two shots. A 9,3 shot only ends a turn so the kind makes its per-turn
		/// change, and a later shot then meets the changed state.
		/// </summary>
		[Theory]
		[InlineData("moving steel slides over a bubble each turn", "rrr", "...rg^-[25,'direction':1]ybp", "9,3 9,3", "...rgy-[25]p..r/.........r")]
		[InlineData("retractable spike turns off", "ggg", "b...gg[21,'isOn':true]g/....y.y", "5,1 5,1", "b")]
		[InlineData("vanishing turns off", "bbb", "b...gbg/.....b[14,'isOn':true,'layer':0]", "9,3 5,1", "b...gbg...b/.....b")]
		[InlineData("three-way blast turns right", "rrr", "b..ggggg/...yyyyy/....bbbb/....p-[19,'BlastIndex':0,'RotationIndex':1]tt/......yy", "9,6 5,4", "b..ggggg.b/...yyyyy/....bbbb/....p/.....b")]
		[InlineData("prime explode primes", "bbb", "b.yyg-[11,'primed':false]gpp/..yg..gp", "9,3 5,1", "b.y.....p.b/..y....p")]
		[InlineData("yarn ball ties a bubble, which no longer matches", "rrr", "..yg-[22,'direction':1]rrg", "9,3 6,1", "..yg-[22]rrg..r/......r")]
		public void TurnKindsChangeTheBoardEachTurn(string rule, string start, string rows, string shots, string after)
		{
			Assert.Equal((rule, after), (rule, Play(start, rows, shots)));
		}

		[Fact]
		public void MorphTakesTheBoardsColoursInTurn()
		{
			// The same level is played for one turn and for two.
			string first = Play("rrr", "...rg-[13]/....r", "9,3"), second = Play("rrr", "...rg-[13]/....r", "9,3 9,3");
			// After one turn the morph must show r or g, the colours already on the board, and the
			// rest of the board stays as it was.
			Assert.Matches(@"^\.\.\.rg[rg]\[13\]\.\.\.\.r/\.\.\.\.r$", first);
			Assert.NotEqual(first, second);
		}

		/// <summary>
		/// Where one special sets off another, a second shot of 9,3 follows, so the board also
		/// shows that the next shot was still taken.
		/// </summary>
		[Theory]
		[InlineData("rainbow pops wood, not the cat mat", "bbb", "b..yyyyy/...grpg/....-[5]-[6]-[8]", "5,3", "b..yyyyy/...g..g/......-[8]")]
		[InlineData("racoon set off pops two diagonal lines up", "bbb", "bryrgrygyrg/gyrgyrgyrg/rgyrgyrgyrg/yrgyrgyrgy/gyrg.-[27]-[6]yrgy", "6,5", "bryrgrygyrg/gy..yr..rg/rgy..y..yrg/yrg....rgy/gyrg....rgy")]
		[InlineData("a rainbow set off by a rainbow pops its neighbours' groups, and the next shot is taken", "rrr", "r-[6]-[6]ggy/.g", "0,1 9,3", ".....y....y")]
		[InlineData("a rainbow set off by a racoon too", "rrr", "r-[6]-[27]ggy/.g", "0,1 9,3", "....gy....g")]
		[InlineData("cat scratch set off pops its row and the one above", "bbb", "bryrgrygyrg/gyrgyrgyrg/rgyrgyrgyrg/yrgyrgyrgy/gyrg.-[28]-[6]yrgy", "6,5", "bryrgrygyrg/gyrgyrgyrg/rgyrgyrgyrg")]
		public void BlockersAndShotKindsOnTheBoard(string rule, string start, string rows, string shots, string after)
		{
			Assert.Equal((rule, after), (rule, Play(start, rows, shots)));
		}
	}
}

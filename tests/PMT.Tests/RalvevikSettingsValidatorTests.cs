/*
 * Tests the settings validators. FlywayLayoutValidator is checked on grids of flyways,
 * SystemSettingsValidator on PMC address and mask fields, and XbotSettingsValidator on the mover
 * count. XbotHomeConfigValidator is checked through its static bounds, collision and large-mover
 * checks. Grid builds flyway lists with logical ids that start at 1 and positions of 0.24 m per
 * grid step, which the home checks compare with home coordinates given in millimetres. The tests
 * that need a PMC call Pmc.Start first.
 */
using System.Collections.Generic;
using System.Linq;
using RALVEVIK;
using Xunit;

namespace PMT.Tests
{
    [Collection("PMC")]
    public class RalvevikSettingsValidatorTests
    {
        /// <summary>
        /// Logical ids follow list order from 1. For example, cell (1,1) at index 2 gets id 3 and
        /// lies at 0.24 m, 0.24 m. No cell is a master node until a test sets one.
        /// </summary>
        private static List<FlywayGridPosition> Grid(params (int x, int y)[] cells) =>
            cells.Select((c, i) => new FlywayGridPosition { Logic_ID = i + 1, FlywayXGridPosition = c.x, FlywayYGridPosition = c.y, FlywayXPositionM = c.x * 0.24, FlywayYPositionM = c.y * 0.24 }).ToList();

        [Fact]
        public void ConnectedLayoutGetsOneLinkPerFlyway()
        {
            var v = new FlywayLayoutValidator();
            var grid = Grid((0, 0), (1, 0), (1, 1));
            // Without a master node the layout is refused, and the error text mentions the master.
            Assert.Equal(VALIDSTATUS.INVALID, v.InputFlywayLayout(grid, out string err));
            Assert.Contains("master", err);
            grid[0].IsMasterNode = true;
            Assert.True(v.InputFlywayLayout(grid, out err) == VALIDSTATUS.VALID, err);
            // The cells span x 0 to 1 and y 0 to 1, so there are two flyways in each direction
            // even though only three cells exist.
            Assert.Equal(2, v.GetXDirectionFlywayCount());
            Assert.Equal(2, v.GetYDirectionFlywayCount());
            var links = v.GetStatorClusterInfo();
            Assert.Equal(3, links.Count);
            Assert.Equal(new[] { 1, 2, 3 }, links.Select(l => l.flwID).OrderBy(i => i));
            // Sorted by id, the step numbers read 0, 1, 2, following the path (0,0), (1,0), (1,1)
            // outward from the master.
            Assert.Equal(new[] { 0, 1, 2 }, links.OrderBy(l => l.flwID).Select(l => l.stepNum));
        }

        [Fact]
        public void IsolatedOrEmptyLayoutIsRefused()
        {
            var v = new FlywayLayoutValidator();
            // (0,0) and (2,0) share no edge, so the layout is refused as isolated even with no
            // master set. An empty list is refused too.
            Assert.Equal(VALIDSTATUS.INVALID, v.InputFlywayLayout(Grid((0, 0), (2, 0)), out string err));
            Assert.Contains("isolated", err);
            Assert.Equal(VALIDSTATUS.INVALID, v.InputFlywayLayout(Grid(), out err));
        }

        [Fact]
        public void ProvinceInTwoPiecesIsRefused()
        {
            Pmc.Start(1, 1);
            // The grid is 3 by 2: indices 0 to 2 are row 0 and indices 3 to 5 are row 1. Cells 4
            // (1,1) and 5 (2,1) touch, so province 1 is in one piece. Cells 3 (0,1) and 5 (2,1)
            // are split by cell 4, so the layout is refused with an error that mentions connected.
            foreach (var (a, b, valid) in new[] { (4, 5, true), (3, 5, false) })
            {
                // A fresh grid is built on each pass so that province ids from the previous case
                // do not carry over.
                var grid = Grid((0, 0), (1, 0), (2, 0), (0, 1), (1, 1), (2, 1));
                grid[0].IsMasterNode = true;
                grid[a].ProvinceID = grid[b].ProvinceID = 1;
                Assert.True(valid == (new FlywayLayoutValidator().InputFlywayLayout(grid, out string err) == VALIDSTATUS.VALID), err);
                Assert.Equal(valid, !err.Contains("connected"));
            }
        }

        /// <summary>
        /// Each field is entered on its own. A valid field must also leave the error text empty.
        /// Loopback is refused, and so is an octet above 255. A mask with gaps in its ones is
        /// refused, and so is an all-zero mask.
        /// </summary>
        [Theory]
        [InlineData(VALIDATIONCMDS.CHECKPMCIPADDRESS, "198.51.100.3", true)]
        [InlineData(VALIDATIONCMDS.CHECKPMCIPADDRESS, "127.0.0.1", false)]
        [InlineData(VALIDATIONCMDS.CHECKPMCIPADDRESS, "198.51.100.300", false)]
        [InlineData(VALIDATIONCMDS.CHECKPMCSUBNETADDRESS, "255.255.0.0", true)]
        [InlineData(VALIDATIONCMDS.CHECKPMCSUBNETADDRESS, "255.0.255.0", false)]
        [InlineData(VALIDATIONCMDS.CHECKPMCSUBNETADDRESS, "0.0.0.0", false)]
        public void PMCAddressRules(VALIDATIONCMDS field, string text, bool valid)
        {
            Pmc.Start(1, 1);
            var v = new SystemSettingsValidator();
            Assert.Equal(valid, v.InputData(text, field, out string err) == VALIDSTATUS.VALID);
            Assert.Equal(valid, err == "");
        }

        [Theory]
        [InlineData("198.51.100.0", false)]
        [InlineData("198.51.100.3", true)]
        public void PMCAddressNeedsAHostPartUnderItsMask(string ip, bool valid)
        {
            Pmc.Start(1, 1);
            var v = new SystemSettingsValidator();
            // The single-field results are ignored; only the combined check judges address and
            // mask together. Under a 24-bit mask, an address whose last octet is 0 has no host
            // part.
            v.InputData(ip, VALIDATIONCMDS.CHECKPMCIPADDRESS, out _);
            v.InputData("255.255.255.0", VALIDATIONCMDS.CHECKPMCSUBNETADDRESS, out _);
            Assert.Equal(valid, v.CheckFullPMCNetworkValidity(out _) == VALIDSTATUS.VALID);
        }

        [Theory]
        [InlineData("4", true)]
        [InlineData("0", false)]
        [InlineData("two", false)]
        public void XbotCountIsLimitedToTheLicensedCount(string count, bool valid)
        {
            var v = new XbotSettingsValidator();
            // A count of zero is refused, and so is text that is not a number.
            Assert.Equal(valid, v.InputData(count, VALIDATIONCMDS.CHECKXBOTCOUNT, out _) == VALIDSTATUS.VALID);
        }

        [Theory]
        [InlineData(120, 120, true)]
        [InlineData(600, 120, false)]
        public void XbotHomeMustLieOnTheFlyways(double x, double y, bool valid)
        {
            var home = new SingleXbotHomeData(1, x, y, XBot.M306);
            // Two flyways in a row cover 0 to 480 mm in x, so a home at x 120 mm lies inside them
            // and one at 600 mm does not.
            Assert.Equal(valid, XbotHomeConfigValidator.CheckXbotHomeBounds(home, Grid((0, 0), (1, 0)), new FlywayOriginInfo(), SYSTEM_SERIES.SERIES3) == VALIDSTATUS.VALID);
        }

        [Fact]
        public void XbotHomeFarEdgeIsCheckedAndLargeMoverBlocksDoNotOverlap()
        {
            // M3-12 (210 mm) at x = 155 mm reaches 260 mm, past the flyway's 240 mm + 15 mm overhang
            var home = new SingleXbotHomeData(1, 155, 120, XBot.M312);
            // The single flyway is at the origin, so it covers 0 to 240 mm.
            Assert.Equal(VALIDSTATUS.INVALID, XbotHomeConfigValidator.CheckXbotHomeBounds(home, Grid((0, 0)), new FlywayOriginInfo(), SYSTEM_SERIES.SERIES3));
            // a 3 x 3 flyway square holds one 2 x 2 block, whatever order the flyways come in
            foreach (var grid in new[] { Grid((0, 0), (1, 0), (2, 0), (0, 1), (1, 1), (2, 1), (0, 2), (1, 2), (2, 2)), Grid((1, 1), (1, 2), (2, 1), (2, 2), (0, 0), (0, 1), (1, 0), (2, 0), (0, 2)) })
                Assert.Equal(1, XbotHomeConfigValidator.CountAvailablePositionsForLargeMover(grid, FLYWAYGRIDSIZE.GRIDSIZE240, out _, out _));
        }

        [Theory]
        [InlineData(240, 120, true)]
        [InlineData(200, 120, false)]
        public void XbotHomesMustNotOverlap(double x, double y, bool valid)
        {
            var homes = new List<SingleXbotHomeData> { new SingleXbotHomeData(1, 120, 120, XBot.M306) };
            // The first home is at x 120 mm. A second home 120 mm further along x is accepted,
            // while one only 80 mm away is refused.
            Assert.Equal(valid, XbotHomeConfigValidator.CheckXbotHomeCollision(homes, new SingleXbotHomeData(2, x, y, XBot.M306), new FlywayOriginInfo()) == VALIDSTATUS.VALID);
        }
    }
}

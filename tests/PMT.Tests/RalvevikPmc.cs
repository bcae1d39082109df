/*
 * Sets up the simulated PMC, connects to it through NetConnManager and records its version in the
 * static PMCConstants before any test sends commands. Levitated builds on Start by activating and
 * levitating. In and Run take a validator through field input, a full validity check and
 * execution. Tol compares positions within 1e-6.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PMCLIB;
using RALVEVIK;
using Xunit;

namespace PMT.Tests
{
    /// <summary>
    /// Every test in this collection reconfigures the same static SimulatedPMC and connection, so
    /// the tests must not run in parallel.
    /// </summary>
    [CollectionDefinition("PMC", DisableParallelization = true)]
    public class PmcCollection { }

    /// <summary>Sets the simulated PMC up and connects to it as the program does.</summary>
    internal static class Pmc
    {
        public static void Start(int cols, int rows, params (int id, double x, double y)[] movers)
        {
            // The simulator is set up before connecting because the connection uses its Port.
            SimulatedPMC.Setup(cols, rows, movers);
            Assert.Equal(TCPRTN.Success, new NetConnManager().ConnectToPMC("127.0.0.1", SimulatedPMC.Port));
            // The version is read again on each Start, so the static value always comes from the
            // PMC that was just set up.
            PMCConstants.PMCVersion = new SysStatusWorker().GetPMCVersion();
        }

        /// <summary>Polls until the condition holds or the timeout passes.</summary>
        public static bool Until(Func<bool> cond, double seconds = 3)
        {
            var sw = Stopwatch.StartNew();
            while (!cond() && sw.Elapsed.TotalSeconds < seconds) Thread.Sleep(5);
            // The condition is checked once more after the loop, so one that holds right at the
            // timeout still returns true; false means the timeout passed.
            return cond();
        }

        /// <summary>Connected, activated, all movers levitated.</summary>
        public static void Levitated(int cols, int rows, params (int id, double x, double y)[] movers)
        {
            Start(cols, rows, movers);
            Assert.Equal(PMCRTN.OK, new XbotController().ActivateXbots());
            // Levitation is only tried once activation has returned OK.
            Assert.Equal(PMCRTN.OK, new XbotController().Levitate(0, 1));
        }

        public static void WaitIdle(int id, double seconds = 3)
        {
            Until(() => !SimulatedPMC.Movers[id].IsMoving, seconds);
        }

        public static double[] Pos(int id) => SimulatedPMC.Movers[id].Position;

        /// <summary>Fills a validator field as the GUI's ValidatorHelper does; asserts it was taken.</summary>
        public static void In(IValidatorMultiplexer v, VALIDATIONCMDS cmd, string text)
        {
            // Relies on enum order: any status at or above VALIDWITHWARNING counts as taken. The
            // failure message carries the command and the validator's error text.
            Assert.True(v.InputData(text, cmd, out string err) >= VALIDSTATUS.VALIDWITHWARNING, cmd + ": " + err);
        }

        public static FullPMCRtn Run(object v)
        {
            // The same object is cast three ways: it checks its validity as IGeneralValidator,
            // then runs with itself as the IValidatorV2 argument. An object that lacks any of
            // these interfaces throws InvalidCastException.
            Assert.Equal(VALIDSTATUS.VALID, ((IGeneralValidator)v).CheckAllValidity());
            return ((IValidatorAndExecutor)v).RunCommand((IValidatorV2)v);
        }
    }
}

namespace PMT.Tests
{
    internal class Tol : System.Collections.Generic.IEqualityComparer<double>
    {
        public bool Equals(double a, double b) => System.Math.Abs(a - b) < 1e-6;
        /// <summary>
        /// A constant hash puts every value in one bucket, so only Equals decides, and two nearly
        /// equal values are never split by hashing.
        /// </summary>
        public int GetHashCode(double d) => 0;
    }
}

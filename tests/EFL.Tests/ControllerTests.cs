using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xunit;

namespace EFL.Tests
{
    // Each test opens a Controller on its own stand-in UNO board, as a caller of the library would.
    public class ControllerTests : IDisposable
    {
        readonly SerialLink uno = new SerialLink("uno");
        readonly Controller controller = new Controller();
        /// <summary>
        /// Field initializers run before the constructor, so this count is taken before EFLStart's
        /// own message box.
        /// </summary>
        readonly int boxesBefore = MessageBoxes.Count;
        readonly int startReply;
        int reply;
        long position;

        public ControllerTests()
        {
            startReply = Start(controller, uno.Name);
        }

        public void Dispose()
        {
            object stopReply = null;
            // Stops whatever the test left open, including a controller the test stopped and
            // started again.
            controller.EFLStop(ref stopReply);
            uno.Dispose();
        }

        /// <summary>
        /// Copies the port into a parameter so EFLStart's ref argument can't change the caller's
        /// string.
        /// </summary>
        static int Start(Controller controller, string port)
        {
            int startReply = 0;
            controller.EFLStart(ref port, ref startReply);
            return startReply;
        }

        [Fact]
        public void StartOpensUnoAndMegaAndStopCloses()
        {
            Assert.Equal(1, startReply);
            object stopReply = null;
            controller.EFLStop(ref stopReply);
            Assert.Equal(1, stopReply);
            // Starting the same controller again after EFLStop succeeds, so the stop freed the
            // port.
            Assert.Equal(1, Start(controller, uno.Name));

            using (SerialLink mega = new SerialLink("mega"))
            {
                Controller megaController = new Controller();
                Assert.Equal(2, Start(megaController, mega.Name));
                megaController.EFLStop(ref stopReply);
            }
            // Three successful starts and two stops give three boxes: only one box per successful
            // start and none per stop fit that count.
            Assert.Equal(boxesBefore + 3, MessageBoxes.Count);
        }

        [Fact]
        public void SpeedAndAccelerationReadBackAsSet()
        {
            controller.setSpeed(70000, ref reply);
            Assert.Equal(1, reply);
            controller.getSpeed(ref reply);
            Assert.Equal(70000, reply);
            controller.setAcceleration(300, ref reply);
            Assert.Equal(1, reply);
            controller.getAcceleration(ref reply);
            Assert.Equal(300, reply);

            // A board that answers the start, then no more: the call times out instead of hanging.
            using (SerialLink busy = new SerialLink("socat", "PTY,link={0},rawer,echo=0 SYSTEM:\"head -c 25 >/dev/null; printf 1; cat >/dev/null\""))
            {
                Controller busyController = new Controller();
                Start(busyController, busy.Name);
                AggregateException error = Assert.Throws<AggregateException>(
                    () => Task.Run(() => busyController.setSpeed(100, ref reply)).Wait(10000));
                Assert.IsType<TimeoutException>(error.InnerException);
            }
        }

        [Fact]
        public void RelativeThenAbsoluteMovesEndWhereAsked()
        {
            controller.moveAxis(10, -20, 30, 40, 0, 0, 0, ref reply);
            // Whatever the relative move left, the absolute one ends on its targets: axis 1 goes
            // from 10 to -100, axis 3 stays at 30.
            controller.moveAxis(-100, 50, 30, 7, 0, 600, 1, ref reply);

            long[] expected = { -100, 50, 30, 7, 0, 600 };
            for (int axis = 1; axis <= 6; axis++)
            {
                controller.getPosition(axis, ref position);
                Assert.Equal(expected[axis - 1], position);
            }
        }

        [Fact]
        public void SetPositionIsReadBackAndAbsoluteMovesStartFromIt()
        {
            controller.setPosition(4, -70000, ref reply);
            Assert.Equal(1, reply);
            controller.getPosition(4, ref position);
            Assert.Equal(-70000, position);

            // Axis 4 starts this absolute move from the set -70000 and ends at -69000, 1000 steps
            // on.
            controller.moveAxis(0, 0, 0, -69000, 0, 0, 1, ref reply);
            controller.getPosition(4, ref position);
            Assert.Equal(-69000, position);

            controller.setPosition(1, 500, ref reply);
            // Axis 1 goes from the set 500 to 800, while axis 4 already stands at -69000.
            controller.moveAxis(800, 0, 0, -69000, 0, 0, 1, ref reply);
            controller.getPosition(1, ref position);
            Assert.Equal(800, position);
        }

        [Fact]
        public void HomeSearchEndsAtZero()
        {
            int pinType = 1;
            // Axis 3 is moved to 500 first, so the home search has ground to cover back to 0.
            controller.moveAxis(0, 0, 500, 0, 0, 0, 0, ref reply);
            controller.homeSearch(3, 1, 500, 20, 50, ref pinType, ref reply);
            Assert.Equal(1, reply);
            controller.getPosition(3, ref position);
            Assert.Equal(0, position);
        }

        [Fact]
        public void ProbeTouchTravelsTheDistanceUntilThePinReadsTheStatus()
        {
            // Pin 8 is never set in this test, so it never reads 1 and axis 2 travels all 400
            // steps toward negative: 0 - 400 = -400.
            controller.probeTuch(2, 400, 10, 1, 8, 1, ref reply);
            controller.getPosition(2, ref position);
            Assert.Equal(-400, position);
        }

        [Fact]
        public void DigitalOutputsInputsAndPullUps()
        {
            controller.setOutput(13, 1, ref reply);
            Assert.Equal(1, reply);
            controller.getInput(13, ref reply);
            Assert.Equal(1, reply);

            controller.pullUpPin(7, 1, ref reply);
            Assert.Equal(1, reply);
            // Running on a task with a 5 s limit makes a waitInput that never returns fail the
            // test instead of blocking it; pin 7 must read 1 after the pull-up for it to return.
            Assert.True(Task.Run(() => controller.waitInput(7, 1, ref reply)).Wait(5000), "waitInput did not return");
            Assert.Equal(1, reply);
        }

        [Fact]
        public void AnalogValueReadsBackAsSet()
        {
            controller.setAnalog(9, 700, ref reply);
            Assert.Equal(1, reply);
            controller.getAnalog(9, ref reply);
            Assert.Equal(700, reply);
        }

        [Fact]
        public void WaitTimeReturnsAfterTheTimeAsked()
        {
            Stopwatch watch = Stopwatch.StartNew();
            controller.waitTime(300, ref reply);
            Assert.Equal(1, reply);
            Assert.True(watch.ElapsedMilliseconds >= 300);
        }

        [Fact]
        public void EEPROMByteReadsBackAndCleanEEPROMClearsIt()
        {
            controller.setEEPROM(1000, 42, ref reply);
            Assert.Equal(1, reply);
            controller.getEEPROM(1000, ref reply);
            Assert.Equal(42, reply);
            controller.cleanEEPROM(ref reply);
            Assert.Equal(1, reply);
            controller.getEEPROM(1000, ref reply);
            Assert.Equal(0, reply);
        }

        [Fact]
        public void StartReportsNoBoardWhenAlreadyOpenOrWhenNothingAnswers()
        {
            int boxes = MessageBoxes.Count;
            // This controller is already open, so a second EFLStart gives -1 and one box.
            Assert.Equal(-1, Start(controller, uno.Name));
            Assert.Equal(boxes + 1, MessageBoxes.Count);

            using (SerialLink silent = new SerialLink("socat", "PTY,link={0},rawer,echo=0 SYSTEM:\"cat >/dev/null\""))
            {
                Controller silentController = new Controller();
                Stopwatch watch = Stopwatch.StartNew();
                Assert.Equal(-1, Start(silentController, silent.Name));
                // A board that never answers makes EFLStart give up after between 2 and 10
                // seconds.
                Assert.InRange(watch.ElapsedMilliseconds, 2000, 10000);
                Assert.Equal(boxes + 2, MessageBoxes.Count);
            }
        }

        [Fact]
        public void SetEEPROMOutOfRangeShowsOneBoxAndLeavesTheByte()
        {
            // Writing 42 first, and counting boxes only after that, lets the test see that a value
            // over 255 leaves the byte as it was and shows exactly one box.
            controller.setEEPROM(5, 42, ref reply);
            int boxes = MessageBoxes.Count;
            controller.setEEPROM(5, 300, ref reply);
            Assert.Equal(boxes + 1, MessageBoxes.Count);
            controller.getEEPROM(5, ref reply);
            Assert.Equal(42, reply);
        }
    }
}

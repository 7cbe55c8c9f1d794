/*
 * Checks the brightness, saturation and contrast converters and that ConsoleWriteLog writes to
 * standard output.
 */
using System;
using System.IO;
using MovieMaker.Common.Utls;
using Xunit;

namespace MovieMaker.Common.Tests
{
    public class MiscTests
    {
        [Fact]
        public void BscConverters()
        {
            // Saturation maps -100, 0 and 100 to 0, 1 and 3; contrast maps 0 and 100 to 1 and 1.2;
            // each compare is to 10 decimal places.
            Assert.Equal(0.3, BscUtil.BrightnessConverter(100), 10);
            Assert.Equal(1, BscUtil.SaturationConverter(0), 10);
            Assert.Equal(0, BscUtil.SaturationConverter(-100), 10);
            Assert.Equal(3, BscUtil.SaturationConverter(100), 10);
            Assert.Equal(1, BscUtil.ContrastConverter(0), 10);
            Assert.Equal(1.2, BscUtil.ContrastConverter(100), 10);
        }

        [Fact]
        public void ConsoleWriteLogWritesInTestBuilds()
        {
            var writer = new StringWriter();
            TextWriter old = Console.Out;
            // Console.Out is swapped for a StringWriter and restored in finally, so later tests
            // write to the real console.
            Console.SetOut(writer);
            try
            {
                LogWriterUtl.ConsoleWriteLog("render started");
            }
            finally
            {
                Console.SetOut(old);
            }
            Assert.Contains("render started", writer.ToString());
        }
    }
}

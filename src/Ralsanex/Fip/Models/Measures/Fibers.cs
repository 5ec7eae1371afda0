/*
 * Keeps the table of MpoFiber objects for one connector and updates it from a test configuration,
 * from raw detection bytes and from captured section images. An instance made with the
 * parameterless constructor can be edited. An instance made from an existing list is a read-only
 * snapshot, and every method that calls ThrowExceptionIfReadOnly throws on it. ChangeTestConfig
 * builds the table, and it must run first, because the orientation, validation and image methods
 * read TestConfig. ExtractFiberFromBuffer parses records and passes each one to
 * UpdateFiberPosition, which records a sensor index. UpdateFibersImage later uses that index to
 * pick the section an image is cut from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

// ReSharper disable CheckNamespace
namespace Ralsanex.Fip.Models.Measures
{
    public class Fibers : IEnumerable<MpoFiber>, IDisposable
    {
        /// <summary>
        /// Backing list. After AdjustMfFibers, a fiber's list position is its FiberNumber minus
        /// one. GetFiber reads by position, while UpdateFiberPosition and UpdateFibersImage search
        /// by FiberNumber.
        /// </summary>
        private readonly List<MpoFiber> _fibers;
        /// <summary>
        /// Set only by the constructors; it is true for snapshots.
        /// </summary>
        private readonly bool _readOnly;

        /// <summary>
        /// Gets informations about the test configuration
        /// </summary>
        public ITestConfig TestConfig { get; private set; }

        public Fibers()
        {
            _fibers = new List<MpoFiber>();
            _readOnly = false;
        }

        public Fibers(List<MpoFiber> fibers, ITestConfig testConfig)
        {
            // A new list is built, so clearing the source list later leaves this one intact, but
            // both lists hold the same MpoFiber objects.
            _fibers = new List<MpoFiber>(fibers);
            TestConfig = testConfig;
            _readOnly = true;
        }

        /// <summary>
        /// Disposes each fiber and then empties the list, and the instance stays usable afterwards.
        /// CreateSfFiber and UpdateFibers rely on this to replace the whole table.
        /// </summary>
        public void Dispose()
        {
            foreach (var fiber in _fibers)
            {
                fiber.Dispose();
            }

            ClearFibers();
        }

        public void ClearFibers()
        {
            _fibers.Clear();
        }

        private void ThrowExceptionIfReadOnly()
        {
            if (_readOnly)
            {
                throw new Exception("Fibers is readonly");
            }
        }

        /// <summary>
        /// TestConfig is assigned before the switch, so it is already replaced when an unlisted
        /// connector type throws. Single-fiber and field types always get one new fiber and lose
        /// any previous result, whatever flushFiberResult says.
        /// </summary>
        public void ChangeTestConfig(ITestConfig testConfig, bool flushFiberResult)
        {
            ThrowExceptionIfReadOnly();

            TestConfig = testConfig;

            switch (TestConfig.Connector)
            {
                case ConnectorType.FiberModeField:
                case ConnectorType.SingleFiber:
                    {
                        CreateSfFiber();
                        break;
                    }

                case ConnectorType.UpUp:
                case ConnectorType.DownDown:
                    {
                        AdjustMfFibers(flushFiberResult, false);
                        break;
                    }

                case ConnectorType.UpDown:
                    {
                        AdjustMfFibers(flushFiberResult, true);
                        break;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException("Connector");
                    }
            }
        }

        /// <summary>
        /// Create (or recreate) the SF fiber
        /// </summary>
        private void CreateSfFiber()
        {
            // Disposes and removes the previous fibers, so the table ends with exactly one fresh
            // fiber.
            Dispose();
            _fibers.Add(new MpoFiber());
        }

        /// <summary>
        /// Depending on number of fiberLine and fiber per line,
        /// create (or recreate) the fiber table
        /// </summary>
        private void AdjustMfFibers(bool flushFiberResult, bool isMicrometric)
        {
            // Builds the table while reusing existing fiber objects. With 2 lines of 12 fibers
            // there are 24 fibers, so a list of 32 loses its last 8, and a list of 20 gets 4 new
            // fibers appended.
            var numberFibersLine = TestConfig.FiberArrangement.GetLinesCount();
            var numberFibersPerLine = TestConfig.FiberArrangement.GetFibersPerLine();
            var totalNumberOfFibers = numberFibersPerLine * numberFibersLine;
            var excludedIndexes = TestConfig.FiberArrangement.GetExcludedIndexes();
            var deactivateFiberInspection = false;

            if (totalNumberOfFibers < _fibers.Count)
            {
                // Remove the unused fibers
                var remove = _fibers.Count - totalNumberOfFibers;
                _fibers.RemoveRange(_fibers.Count - remove, remove);
            }

            for (var fiberLineIndex = 0; fiberLineIndex < numberFibersLine; fiberLineIndex++)
            {
                for (var fiberIndex = 0; fiberIndex < numberFibersPerLine; fiberIndex++)
                {
                    // The number runs line by line: line index 1 and fiber index 3 give
                    // fiberNumber 15, which is stored as FiberNumber 16 on FiberLine 2.
                    var fiberNumber = (fiberLineIndex * numberFibersPerLine) + fiberIndex;
                    MpoFiber fiber;
                    if (fiberNumber >= _fibers.Count)
                    {
                        fiber = new MpoFiber();
                        _fibers.Add(fiber);
                    }
                    else
                    {
                        fiber = _fibers[fiberNumber];
                    }

                    // Without a flush, reused fibers keep their previous results and state.
                    if (flushFiberResult)
                    {
                        fiber.Reset();
                    }

                    fiber.FiberLine = fiberLineIndex + 1;
                    fiber.FiberNumber = fiberNumber + 1;
                    // Excluded indexes are compared with the 1-based FiberNumber.
                    fiber.InAnalysis = !excludedIndexes.Contains(fiber.FiberNumber);

                    // Applies to UpDown only. Excluded fibers get state None. Among the included
                    // fibers, only the first one whose inspection is NotConfigured and whose state
                    // is not Final is marked Detected, because deactivateFiberInspection then
                    // blocks every later fiber in this call.
                    if (isMicrometric)
                    {
                        if (!fiber.InAnalysis)
                        {
                            fiber.State = FiberState.None;
                        }
                        else
                        {
                            if (!deactivateFiberInspection)
                            {
                                if (fiber.InspectionResult == InspectionResult.NotConfigured
                                    && fiber.State != FiberState.Final)
                                {
                                    fiber.State = FiberState.Detected;
                                    deactivateFiberInspection = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extract the fibers from the byte buffer
        /// </summary>
        /// <param name="buffer">The raw data</param>
        /// <param name="bufferStartIndex">Index to start lecture in raw data</param>
        /// <param name="fiberCount">Number of fiber to extract</param>
        /// <param name="readContinuityAnalysis">Do we have to read the analysis from the buffer</param>
        /// <param name="applyContinuityAnalysis">Do we have to extract the real continuity or ignore them</param>
        /// <param name="needToMapFibers">Apply associated fiber to the default place fiber</param>
        /// <returns></returns>
        public List<MpoFiber> ExtractFiberFromBuffer(
            byte[] buffer,
            int bufferStartIndex,
            int fiberCount,
            bool readContinuityAnalysis,
            bool applyContinuityAnalysis,
            bool needToMapFibers)
        {
            // Each record is 7 bytes: fiber number, line, X and Y as big-endian 16-bit values,
            // then a section byte. When readContinuityAnalysis is set, each record has 2 more
            // bytes: continuity and associated fiber number. For example, X bytes 0x01 0x2C give
            // (1 << 8) + 44 = 300.
            ThrowExceptionIfReadOnly();

            var updatedFibers = new List<MpoFiber>();
            var byteIndex = bufferStartIndex;

            for (var index = 0; index < fiberCount; index++)
            {
                var fiberNumber = buffer[byteIndex++];
                var fiberLine = buffer[byteIndex++];
                var xCoordinate = (buffer[byteIndex] << 8) + buffer[byteIndex + 1];
                byteIndex += 2;

                var yCoordinate = (buffer[byteIndex] << 8) + buffer[byteIndex + 1];
                byteIndex += 2;

                // This section byte is passed on as the sensor index that UpdateFibersImage later
                // matches against the sections.
                var section = buffer[byteIndex++];

                var continuity = Continuity.Unknown;
                int? associatedFiberNumber = null;
                if (readContinuityAnalysis)
                {
                    if (applyContinuityAnalysis)
                    {
                        continuity = (Continuity)buffer[byteIndex++];
                        associatedFiberNumber = buffer[byteIndex++];
                    }
                    else
                    {
                        // The continuity bytes are present but ignored. Skipping them keeps the
                        // next record aligned.
                        byteIndex += 2;
                    }
                }
                var updatedFiber = UpdateFiberPosition(fiberNumber, fiberLine, xCoordinate, yCoordinate, section, continuity, associatedFiberNumber, needToMapFibers);

                // Returns null as soon as one fiber number is unknown. Fibers already handled in
                // this loop keep their updates.
                if (updatedFiber == null)
                {
                    //Fiber to include/exclude was not found
                    return null;
                }

                updatedFibers.Add(updatedFiber);
            }

            return updatedFibers;
        }

        /// <summary>
        /// Update location of the fiber
        /// </summary>
        /// <param name="fiberNumber"></param>
        /// <param name="fiberLine"></param>
        /// <param name="xPos"></param>
        /// <param name="yPos"></param>
        /// <param name="sensorIndex"></param>
        /// <param name="continuity"></param>
        /// <param name="associatedFiberNumber"></param>
        /// <param name="needToMapFibers"></param>
        public MpoFiber UpdateFiberPosition(
            int fiberNumber,
            int fiberLine,
            int xPos,
            int yPos,
            int sensorIndex,
            Continuity continuity,
            int? associatedFiberNumber,
            bool needToMapFibers)
        {
            ThrowExceptionIfReadOnly();

            // Both the fiber number and its associated number are mirrored in key-up orientation.
            // Only the main call writes the mirrored line back into fiberLine.
            associatedFiberNumber = GetAssociatedFiberNumberFromOrientation(associatedFiberNumber, fiberLine);
            fiberNumber = GetFiberNumberFromOrientation(fiberNumber, ref fiberLine);

            var mpoFiber = this.FirstOrDefault(x => x.FiberNumber == fiberNumber);
            if (mpoFiber == null)
            {
                return null;
            }

            mpoFiber.FiberLine = fiberLine;
            mpoFiber.PositionX = xPos;
            mpoFiber.PositionY = yPos;
            // Every fiber found here becomes Detected, whether or not it is in analysis.
            mpoFiber.State = FiberState.Detected;
            // Continuity data is stored only for fibers in analysis, or when mapping is requested.
            if (mpoFiber.InAnalysis || needToMapFibers)
            {
                mpoFiber.ContinuityResult = continuity;
                mpoFiber.AssociatedFiberNumber = associatedFiberNumber;
            }

            // The image is kept only while the sensor index stays the same. An image from another
            // section no longer matches, so it is dropped.
            if (mpoFiber.FullSensorImageIndex == sensorIndex)
            {
                return mpoFiber;
            }

            // Remove the image
            mpoFiber.ImageCapture = null;
            mpoFiber.FullSensorImageIndex = sensorIndex;
            return  mpoFiber;
        }

        /// <summary>
        /// Depends of the orientation, return the correct associated fiber
        /// </summary>
        /// <param name="fiberNumber"></param>
        /// <param name="fiberLine"></param>
        /// <returns></returns>
        private int? GetAssociatedFiberNumberFromOrientation(int? fiberNumber, int fiberLine)
        {
            if (!fiberNumber.HasValue)
            {
                return null;
            }

            var newOrientationNumber = GetFiberNumberFromOrientation(fiberNumber.Value, ref fiberLine);
            return newOrientationNumber;
        }

        /// <summary>
        /// Depends on the orientation, return the correct fiber number
        /// </summary>
        /// <param name="fiberNumber"></param>
        /// <param name="fiberLine"></param>
        /// <returns></returns>
        private int GetFiberNumberFromOrientation(int fiberNumber, ref int fiberLine)
        {
            if (!TestConfig.IsKeyUp)
            {
                // No need to manipulate fiber in DownDown or Mf and SF
                return fiberNumber;
            }

            var numberFibersLine = TestConfig.FiberArrangement.GetLinesCount();
            var numberFibersPerLine = TestConfig.FiberArrangement.GetFibersPerLine();

            // In key up, the first line of fiber is in fact the last fiber line of the connector
            fiberLine = (byte)(numberFibersLine - fiberLine + 1);

            // In key up, the first fiber of line is in fact the last fiber of the last line of the connector
            return (numberFibersLine * numberFibersPerLine) - fiberNumber + 1;
        }

        /// <summary>
        /// Update the image for each fiber and with the section pixel gain
        /// </summary>
        /// <param name="fibers"></param>
        /// <param name="sections"></param>
        /// <param name="extractFiber"></param>
        /// <returns></returns>
        public bool UpdateFibersImage(
            List<MpoFiber> fibers,
            List<MpoSection> sections,
            Func<MpoFiber, ICmaxDrawable, ICmaxDrawable> extractFiber)
        {
            // Each updated fiber is matched to this table's fiber by FiberNumber, and First throws
            // if none matches. A fiber with state None loses its image. Any other fiber gets an
            // image cut from the section whose sensor index equals the FullSensorImageIndex
            // already stored on this table's fiber, and the focus and magnification values are
            // copied from that section.
            ThrowExceptionIfReadOnly();
            if (!ValidateFibers(fibers))
            {
                return false;
            }

            foreach (var updatedFiber in fibers)
            {
                var fiber = this.First(x => x.FiberNumber == updatedFiber.FiberNumber);

                if (updatedFiber.State == FiberState.None)
                {
                    fiber.ImageCapture = null;
                    continue;
                }

                var section = sections.First(x => x.Index.SectionIndexToSensorIndex() == fiber.FullSensorImageIndex);

                var image = extractFiber.Invoke(updatedFiber, section.Image);
                fiber.ImageCapture = image;
                fiber.FocusLevel = section.FocusLevel;
                fiber.FocusQuality = section.FocusQuality;
                fiber.Magnification = section.Magnification;
            }

            return true;
        }

        public bool ValidateFibers(List<MpoFiber> fibers)
        {
            return fibers != null
                   && fibers.Count != 0
                   && fibers.Max(x => x.FiberLine) == TestConfig.FiberArrangement.GetLinesCount();
        }

        /// <summary>
        /// Get fibers to analyze in increasing numerical order
        /// </summary>
        /// <returns></returns>
        public MpoFiber[] GetFibersToAnalyze()
        {
            // Returns only fibers in analysis, sorted by FiberNumber rather than list position.
            ThrowExceptionIfReadOnly();
            return this
                .Where(x => x.InAnalysis)
                .OrderBy(x => x.FiberNumber)
                .ToArray();
        }

        /// <summary>
        /// Not guarded, so it also works on read-only snapshots.
        /// </summary>
        public MpoFiber[] GetAllFibers()
        {
            return this
                .OrderBy(x => x.FiberNumber)
                .ToArray();
        }

        /// <summary>
        /// Disposes the current fibers and then adds the given objects themselves. Like Dispose,
        /// this method does not check the read-only flag.
        /// </summary>
        public void UpdateFibers(List<MpoFiber> fibers)
        {
            Dispose();
            foreach (var fiber in fibers)
            {
                _fibers.Add(fiber);
            }
        }

        public IEnumerator<MpoFiber> GetEnumerator()
        {
            return _fibers.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The index is a list position. Positions past the end give null.
        /// </summary>
        public MpoFiber GetFiber(int index)
        {
            return index >= _fibers.Count ? null : _fibers[index];
        }
    }
}

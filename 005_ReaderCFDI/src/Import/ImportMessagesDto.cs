/*
 * Holds a message title and content with a step counter and a total, and derives a rounded
 * percentage from them. Each Counter read returns the current count and then advances it, so
 * Progress changes after every read.
 */
using System;

namespace ReaderCFDI.Import
{
    public class ImportMessagesDto
    {
        private Int32 _Counter = 1;
        private Int32 _Progress = 0;
        public String Title { get; set; }
        public String Content { get; set; }
        public Int32 Counter
        {
            get
            {
                // Post-increment: the first read returns 1 and leaves 2 stored, so every read
                // counts as one step.
                return _Counter++;
            }
            set
            {
                _Counter = value;
            }
        }
        public Int32 Total { get; set; }

        public Int32 Progress
        {
            get
            {
                // Uses the next counter value without advancing it; 5 of 20 gives 25. A zero Total
                // keeps the last progress.
                if (Total != 0)
                    _Progress = (Int32)Math.Round((Double)(_Counter * 100) / (Double)Total);
                return _Progress;
            }
            set
            {
                _Progress = value;
            }
        }
    }
}

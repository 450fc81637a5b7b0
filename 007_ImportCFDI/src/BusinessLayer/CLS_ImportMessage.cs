/*
 * Carries an import message's title and text with a running count that Progress reports as a
 * percentage of Total.
 */
using System;

namespace ImportCFDI.BusinessLayer
{
    public class CLS_ImportMessage
    {
        public string Title { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Each read returns the count, then advances it.
        /// </summary>
        public int Counter { get { return _Counter++; } set { _Counter = value; } }

        public int Total { get; set; }
        private int _Counter = 1;

        private int _Progress;

        public int Progress
        {

            get
            {
                // Total zero keeps the last stored value; count 3 of Total 4 gives 75.
                if (Total != 0)
                    _Progress = Convert.ToInt32(Math.Round((double)(_Counter * 100) / (double)Total));
                return _Progress;
            }
            set { _Progress = value; }

        }

      
    }
}

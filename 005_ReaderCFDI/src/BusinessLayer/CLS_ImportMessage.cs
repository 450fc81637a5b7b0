/*
 * Holds an import message and derives a percentage from a counter that advances on every read.
 */
using System;

namespace ReaderCFDI.BusinessLayer
{
	public class CLS_ImportMessage
	{
		private int _Counter = 1;
		private int _Progress = 0;

		public string Title { get; set; }

		public string Content { get; set; }

		public int Counter
		{
			get
			{
				// Post-increment: each read returns the current value and then advances it, so
				// reading changes Progress.
				return _Counter++;
			}

			set
			{
				_Counter = value;
			}
		}

		public int Total { get; set; }

		public int Progress
		{
			get
			{
				if (Total != 0)
					_Progress = (int)Math.Round((Convert.ToDouble((_Counter * 100)) / Total));
				return _Progress;
			}

			set
			{
				_Progress = value;
			}
		}
	}
}

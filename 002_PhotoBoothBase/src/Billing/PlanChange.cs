/*
 * Records a move from one plan to another, with each plan's price and the date of the change.
 */
using System;

namespace PhotoBooth.Base.Billing
{
	public class PlanChange
	{
		public Plan OldPlan { get; set; }
		public double OldPrice { get; set; }
		public Plan NewPlan { get; set; }
		public double NewPrice { get; set; }
		public DateTime DateOfChange { get; set; }

		public PlanChange()
        {

        }
	}
}

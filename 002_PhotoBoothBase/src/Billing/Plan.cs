
/*
 * Empty plan type, used by PlanChange for both the old plan and the new plan.
 */
namespace PhotoBooth.Base.Billing
{
	public class Plan
	{
		public Plan() { }
	}
}

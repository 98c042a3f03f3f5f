/*
 * Declares an empty timer value object that has only a default constructor.
 */
namespace Scripts.Core.model.vo
{
	public class TimerVO
	{
		public TimerVO ()
		{
		}
	}
}

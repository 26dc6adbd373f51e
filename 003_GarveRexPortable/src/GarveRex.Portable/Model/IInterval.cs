/*
 * An interval that carries an intensity and a recorder, and can be started.
 */
namespace GarveRex.Portable.Model
{
	public interface IInterval
	{
		IntervalIntesity Intensity { get; set; }
		bool Active { get; }
		void Start ();
		RunRecorder Recorder { get; set; }
	}
}

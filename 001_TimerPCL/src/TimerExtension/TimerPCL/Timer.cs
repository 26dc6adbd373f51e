/*
 * Wraps System.Threading.Timer so a callback with or without a state argument runs after dueTime
 * and then every period; both constructors route ticks through one dispatcher.
 */
using System;
using System.Threading;

namespace TimerPCL
{
  public class Timer:IDisposable
  {
    System.Threading.Timer _timer;
    Action<object> _action;
        Action _parameterlessAction;
    public Timer (Action action, object state, TimeSpan dueTime, TimeSpan period)
    {
            _parameterlessAction = action;
      _timer = new System.Threading.Timer(PCLTimerCallback, state, dueTime, period);
    }

        public Timer(Action<object> action, object state, TimeSpan dueTime, TimeSpan period)
    {
      _action = action;
      _timer = new System.Threading.Timer(PCLTimerCallback, state, dueTime, period);
    }

    /// <summary>
    /// Each constructor sets only one delegate; a non-null _action receives the state, otherwise
    /// the parameterless delegate runs and the state is ignored.
    /// </summary>
    private void PCLTimerCallback(object state)
    {
            if (_action != null)
            {
                _action(state);
            }
            else
            {
                _parameterlessAction();
            }
    }

    public bool Change(TimeSpan dueTime, TimeSpan period)
    {
      return _timer.Change(dueTime, period);
    }

    public void Dispose()
    {
      _timer.Dispose();
    }
  }
}

using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Util
{
    //
    //  Settled once: only the first resolve or reject counts. Then after a resolve runs at once;
    //  a rejected promise never runs its Then callbacks.
    //
    public class Promise
    {
        private readonly List<Action<object>> onResolved = new List<Action<object>>();
        private bool settled;
        private bool resolved;
        private object value;

        public Promise(Action<Action<object>, Action<object>> i_executor)
        {
            i_executor(resolve, reject);
        }

        public void Then(Action<object> i_onResolved)
        {
            if (resolved)
            {
                i_onResolved(value);
            }
            else if (!settled)
            {
                onResolved.Add(i_onResolved);
            }
        }

        private void resolve(object i_value)
        {
            if (settled)
            {
                return;
            }
            settled = resolved = true;
            value = i_value;
            foreach (Action<object> callback in onResolved)
            {
                callback(value);
            }
            onResolved.Clear();
        }

        private void reject(object i_reason)
        {
            settled = true;
            onResolved.Clear();
        }
    }
}

/*
 * Base for simulated services: SleepTask waits Sleep milliseconds, cancellable through the token,
 * then throws when ShouldFail is set.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace WelriZo.Core.Data
{
    public abstract class FakeService
    {
        public int Sleep = 1000;
        public bool ShouldFail = false;

        protected async Task SleepTask(CancellationToken token = new CancellationToken())
        {
            await Task.Delay(Sleep, token);
            if (ShouldFail)
                throw new Exception("WebService failed!");
        }
    }
}

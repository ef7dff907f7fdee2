/*
 * Event asking WorkerManager to drop this worker from its list.
 */
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class UnRegisterWorkerCmd
    {
        public WorkerEntity worker;
    }
}

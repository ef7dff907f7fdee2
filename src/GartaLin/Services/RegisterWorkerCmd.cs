/*
 * Event asking WorkerManager to add this worker to its list.
 */
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class RegisterWorkerCmd
    {
        public WorkerEntity worker;
    }
}

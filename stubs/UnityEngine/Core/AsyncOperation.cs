// Stand-in for UnityEngine's AsyncOperation and ResourceRequest (the engine is not here): every
// load here is done when it is asked for, so these are done at once; a coroutine yielding one
// resumes on the next frame.
namespace UnityEngine
{
    /// <summary>A load in progress (here always finished).</summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>An asynchronous Resources.Load.</summary>
    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; private set; }
    }
}

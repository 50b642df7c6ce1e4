/*
 * Runs one asynchronous request at a time and lets callers cancel it before its result is handled.
 * Each run moves the state from Colmpleted or Canceled to Requesting, then to Handling while the
 * handler runs, then back to Colmpleted. A run that is cancelled ends in Canceled and turns
 * errorBuilder's response into a faulted task. The last started chain is kept in WaitTask and the
 * run's context in Context, and both are shared by whoever holds the instance.
 */
using System;
using System.Threading.Tasks;
using TalreBex.Response;
namespace TalreBex {
    public class CancelableRequest<TContext> {
        /// <summary>
        /// Used only when the request task finishes after the state has left Requesting, which only
        /// a cancel does; its response becomes the faulted result, and the handler is never called.
        /// </summary>
        private readonly Func<Response.Response<object>> errorBuilder;
        public CancelableRequest(Func<Response.Response<object>> errorBuilder) {
            this.errorBuilder = errorBuilder;
            // Starting in Colmpleted lets the first Run pass its state check, and a ready WaitTask
            // means callers that wait before any run do not block.
            State            = RequestState.Colmpleted;
            WaitTask         = TaskBuilder.Ready;
        }
        public RequestState State {
            get;
            private set;
        }
        public bool IsProcessing {
            get {
                return State == RequestState.Handling || State == RequestState.Requesting;
            }
        }
        public Task WaitTask {
            get;
            set;
        }
        public TContext Context {
            get;
            set;
        }
        /// <summary>
        /// Only a Requesting run can be cancelled. The request itself keeps running, and its result
        /// is dropped when it continues. In Colmpleted or Canceled this does nothing, and in
        /// Handling it throws.
        /// </summary>
        public void Cancel() {
            if( State == RequestState.Requesting ) {
                State = RequestState.Canceled;
            } else if( State == RequestState.Handling ) {
                throw new Exception( "Cant cancel on Handling state" );
            }
        }
        /// <summary>
        /// This has the same effect as Cancel, but it returns false instead of throwing in
        /// Handling. It returns true in every other state, including when there was nothing to
        /// cancel.
        /// </summary>
        public bool TryCancel() {
            if( State == RequestState.Requesting ) {
                State = RequestState.Canceled;
            } else if( State == RequestState.Handling ) {
                return false;
            }
            return true;
        }
        public bool IsCanCancel() {
            return State != RequestState.Handling;
        }
        /// <summary>
        /// getRequest produces the request task and handler consumes it. A second Run is rejected
        /// while one is Requesting or Handling, so one instance serves only one request at a time.
        /// </summary>
        public Task Run<TInput>(Func<Task<TInput>> getRequest, Func<Task<TInput>,Task> handler, TContext context = default(TContext)) where TInput : class {
            Func<Task<TInput>,Task> handleFunc  = handler;
            Func<Task<TInput>> getRequestFunc   = getRequest;
            if( State == RequestState.Canceled || State == RequestState.Colmpleted  ) {
                return WaitTask = TaskBuilder.Ready.OkTaskResult(()=> {
                    State = RequestState.Requesting;
                    Context = context;
                    var innerTask = getRequestFunc();
                    // The captured delegates are cleared after their single use, so the chain does
                    // not keep the caller's closures alive after they have run.
                    getRequestFunc = null;
                    return innerTask;
                }).SThenVoid((parent)=>{
                    // A Cancel made while the request was in flight shows up here as a state other
                    // than Requesting. That leads to the error branch instead of the handler.
                    if( State == RequestState.Requesting ) {
                        State = RequestState.Handling;
                        return TaskBuilder.Ready
                            .OkTaskVoid(()=> {
                                var proxyTask = handleFunc(parent);
                                handleFunc = null;
                                return proxyTask;
                            }).SThenVoid((proxyTask)=>{
                                // This runs after the handler's task and returns the instance to a
                                // state from which Run is accepted again.
                                State = RequestState.Colmpleted;
                                Context = default(TContext);
                                return proxyTask;
                            });
                    } else {
                        // The state is left as Canceled, which the gate also accepts, so a new Run
                        // can start right away.
                        Context = default(TContext);
                        handleFunc = null;
                        return Errors.HelpersResponse.ToTaskExeption(errorBuilder());
                    }
                });
            } 
            return TaskExceptionHelper.ToTask( new Exception( "Cant Run on Requesting and Handling states" ) );
        }
        /// <summary>
        /// This is the same pipeline as the void Run, but the handler's typed result is what the
        /// returned task carries.
        /// </summary>
        public Task<TOutput> Run< TInput, TOutput >(Func<Task<TInput>> getRequest, Func<Task<TInput>,Task<TOutput>> handler, TContext context = default(TContext)) where TInput : class where TOutput : class {
            Func<Task<TInput>,Task<TOutput>> handleFunc = handler;
            Func<Task<TInput>> getRequestFunc           = getRequest;
            if( State == RequestState.Canceled || State == RequestState.Colmpleted  ) {
                var resultTask = TaskBuilder.Ready.OkTaskResult(()=> {
                    State = RequestState.Requesting;
                    Context = context;
                    var innerTask = getRequestFunc();
                    getRequestFunc = null;
                    return innerTask;
                }).SThen((parent)=>{
                    if( State == RequestState.Requesting ) {
                        State = RequestState.Handling;
                        return TaskBuilder.Ready
                            .OkTaskResult(()=> {
                                var proxyTask = handleFunc(parent);
                                handleFunc = null;
                                return proxyTask;
                            }).SThen((proxyTask)=>{
                                State = RequestState.Colmpleted;
                                Context = default(TContext);
                                return proxyTask;
                            });

                    } else {
                        Context = default(TContext);
                        handleFunc = null;
                        return Errors.HelpersResponse.ToTaskExeption<TOutput>(errorBuilder());
                    }
                });
                // WaitTask is set after the chain is built. The caller gets the same task that
                // other holders can await.
                WaitTask = resultTask;
                return resultTask;
            } 
            
            return TaskExceptionHelper.ToTask<TOutput>( new Exception( "Cant Run on Requesting and Handling states" ) );
        }
        /// <summary>
        /// The state moves to Requesting synchronously, before any chaining, so a second call made
        /// right away is rejected. There is no handler stage and so no Handling state, which means
        /// Cancel stays possible until the request completes.
        /// </summary>
        public Task<T> RunSimple<T>(Func<Task<T>> getRequest, TContext context = default(TContext)) where T : class {
            Func<Task<T>> getRequestFunc = getRequest;
            if( State == RequestState.Canceled || State == RequestState.Colmpleted  ) {
                State = RequestState.Requesting;
                Context = context;
                var resultTask = TaskBuilder.Ready.OkTaskResult(()=> {
                    var innerTask = getRequestFunc();
                    getRequestFunc = null;
                    return innerTask;
                }).SThen((parent)=>{
                    // Context is cleared on both the success path and the cancelled path.
                    Context = default(TContext);
                    if( State == RequestState.Requesting ) {
                        State = RequestState.Colmpleted;
                        return parent;
                    } else {
                        return Errors.HelpersResponse.ToTaskExeption<T>(errorBuilder());
                    }
                });
                WaitTask = resultTask;
                return resultTask;
            }
            return TaskExceptionHelper.ToTask<T>( new Exception( "Cant Run on Requesting and Handling states" ) );
        }
    }
}

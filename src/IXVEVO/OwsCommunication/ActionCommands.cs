/*
 * Keeps a queue of pending actions that refuses repeats, plus a queue of actions recorded as not
 * completed. Enqueue checks the history list _allActions for an action with the same command,
 * result URL and parameter values, and refuses it as a duplicate. The exception is when a matching
 * failure record exists: that record is dropped and the action is queued again. AddNotComplete
 * adds a failure record only when none with the same action and result code is held. Clear empties
 * the pending queue and history only for the "EXIT" type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.OwsCommunication
{

    public class ActionCommands : IActionCommands
    {
        /// <summary>
        /// Pending actions in arrival order; within this class only Clear removes entries, and
        /// callers reach the queue through Queue.
        /// </summary>
        ConcurrentQueue<OwsAction> _queue = new ConcurrentQueue<OwsAction>();
        public ConcurrentQueue<OwsAction> Queue
        {
            get { return _queue; }
        }

        /// <summary>
        /// Reads ConcurrentQueue.Count, so the value is a snapshot that other threads can change
        /// right after.
        /// </summary>
        public int FailedCount
        {
            get { return FailedQueue.Count; }
        }
        ConcurrentQueue<OwsFailedActionComplete> _failedQueue = new ConcurrentQueue<OwsFailedActionComplete>();
        /// <summary>
        /// Every action accepted by Enqueue, kept until Clear runs for the EXIT type; it is the
        /// history checked for duplicates, so an action stays refused even after it has left
        /// _queue.
        /// </summary>
        List<OwsAction> _allActions = new List<OwsAction>();

        public ConcurrentQueue<OwsFailedActionComplete> FailedQueue
        {
            get { return _failedQueue; }
        }

        List<Task> _queueTasks = new List<Task>();

        public List<Task> QueueTasks
        {
            get { return _queueTasks; }
        }
        readonly ILogHelper _logger;
        readonly string _type;
        /// <summary>
        /// The type string labels every log message and also decides whether Clear does anything.
        /// </summary>
        public ActionCommands(ILogHelper logger, string type)
        {
            _logger = logger;
            _type = type;
        }

        public bool Enqueue(OwsAction command)
        {
            if (command.Params != null && command.Params.Values != null)
            {
                _logger.LogEnter(string.Format("---Enqueue {0} {1}  res:{2}", _type, command.command, command.resultUrl) + " Params:" + string.Join(", ", command.Params.Values.ToArray()));
            }
            else
                _logger.LogEnter(string.Format("---Enqueue {0} {1}  res:{2}", _type, command.command, command.resultUrl));
            bool existsAlready = false;
            int idx;
            existsAlready = SearchForCommand(_allActions, command, out idx);

            // If A is already in the history and a failure record for A exists with any result
            // code, the Unknown search matches it and closes it with bRemove true. A is then
            // queued again and added to _allActions a second time. Without such a record A is
            // refused.
            if (existsAlready && SearchForFailedCommand(command, CompletionCodeEnum.Unknown, true))
            {
                _logger.LogInfo(String.Format("removing {0} {1} ", _type, command.command));
                existsAlready = false;
            }
            if (existsAlready)
                _logger.LogInfo(String.Format("---Enqueue {0}  not adding {1}, exact match found", _type, command.command));
            else
            {
                // Adding to both collections keeps later Enqueue calls able to detect this action
                // as a duplicate.
                _queue.Enqueue(command);
                _allActions.Add(command);

                _logger.LogInfo(String.Format("---Enqueue {0}  adding {1}, new count={2}", _type, command.command, _queue.Count));

            }
            _logger.LogExit(String.Format("---Enqueue {0}  {1} res:{2} returns {3}", _type, command.command, command.resultUrl, !existsAlready));
            // True means the action was queued; false means an exact match was already in the
            // history.
            return !existsAlready;
        }

        public void Clear()
        {
            // For any other type Clear only logs the counts; the failed queue is never cleared
            // here.
            if (_type == "EXIT")
            {
                _allActions.Clear();
                OwsAction temp = null;
                // Drains by TryDequeue until it reports empty, since ConcurrentQueue is emptied
                // item by item here.
                while (_queue.TryDequeue(out temp))
                {
                }
            }
            _logger.LogInfo(String.Format("---Clear {0} ret Queue.Count:{1} _allActions.Count:{2} FailedQueue.Count:{3}", _type, _queue.Count, _allActions.Count, FailedQueue.Count));
        }

        /// <summary>
        /// Two actions match when command and resultUrl are equal and either both Params are null
        /// or both are set with equal value counts. In that case values are compared pairwise by
        /// ToString in the order Values enumerates them. A pair with a null on either side is
        /// skipped, so it counts as equal. Example: values "1","2" against "1","3" differ at
        /// position 1, so no match. idx ends at the matching position.
        /// </summary>
        bool SearchForCommand(List<OwsAction> list, OwsAction command, out int idx)
        {
            bool exists = false;
            idx = -1;
            if (list != null && list.Count > 0)
            {
                foreach (var a in list)
                {
                    idx++;
                    if (a.command == command.command && a.resultUrl == command.resultUrl)
                    {
                        if (a.Params == null && command.Params == null)
                        {
                            exists = true;
                        }
                        if (a.Params != null && command.Params != null)
                        {
                            if (a.Params.Values?.Count == command.Params.Values?.Count)
                            {
                                exists = true;
                                var val = a.Params.Values.ToArray();
                                var valNew = command.Params.Values.ToArray();
                                if (val != null && valNew != null)
                                {
                                    for (var cnt = 0;cnt < val.Length; cnt++)
                                    {
                                        if (val[cnt] != null && valNew[cnt] != null)
                                        {
                                            if (val[cnt].ToString() != valNew[cnt].ToString())
                                            {
                                                exists = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    // exists only becomes true for the item just checked, so stopping here leaves
                    // idx on that item.
                    if (exists)
                        break;
                }
            }
            return exists;
        }
        /// <summary>
        /// Takes a snapshot of the failed queue, drains it, and marks the first entry that matches
        /// (closed when bRemove is true). It then puts back every snapshot entry whose StillOpen is
        /// set, in the original order. Returns whether any entry matched.
        /// </summary>
        bool SearchForFailedCommand(OwsAction command, CompletionCodeEnum result, bool bRemove)
        {
            _logger.LogInfo(String.Format("FailedQueue before count = {0}  bRemove:{1}", _failedQueue.Count, bRemove));

            bool exists = false;
            // The snapshot is needed because draining empties the queue; the entries are put back
            // from this array afterwards.
            var actions = _failedQueue.ToArray();
            int idx = -1;
            if (actions != null && actions.Length > 0)
            {
                OwsFailedActionComplete act = null;
                while (_failedQueue.TryDequeue(out act))
                {
                    idx++;
                    if (!exists && act != null)
                    {
                        // Only the first match is taken; later entries, matching or not, are
                        // dequeued without being checked and restored from the snapshot.
                        exists = Compare(act.Command, act.Result, command, result);
                        if (exists)
                        {
                            if (bRemove)
                            {
                                act.StillOpen = false;
                            }
                        }
                    }
                }
                _logger.LogInfo(String.Format("FailedQueue should be 0 count = {0}", _failedQueue.Count));
                // With bRemove false every entry that was open before is restored, so the search
                // leaves the queue as it was.
                foreach (var failedAction in actions)
                {
                    if (failedAction.StillOpen)
                        _failedQueue.Enqueue(failedAction);
                }
            }
            _logger.LogInfo(String.Format("ret:{0} FailedQueue after count = {1}", exists, _failedQueue.Count));

            return exists;
        }

        /// <summary>
        /// The result codes must be equal, unless the searched result is Unknown, which matches a
        /// failure recorded with any result code.
        /// </summary>
        bool Compare(OwsAction action1, CompletionCodeEnum result1, OwsAction action2, CompletionCodeEnum result2)
        {
            bool match = false;
            // action1 is the recorded failure and action2 the searched one. If action1 is null,
            // its command reads as null, which matches only a null command. The parameter rule is
            // the same as in SearchForCommand: null entries are skipped and the rest are compared
            // by ToString.
            if (action1?.command == action2.command)
            {
                if (action1?.resultUrl == action2.resultUrl && (result2 == CompletionCodeEnum.Unknown || result1 == result2))
                {
                    if (action1?.Params == null && action2.Params == null)
                        match = true;
                    else
                    {
                        if (action1?.Params != null && action2.Params != null)
                        {
                            if (action1?.Params.Values?.Count == action2.Params.Values?.Count)
                            {
                                match = true;
                                var val1 = action1?.Params.Values.ToArray();
                                var val2 = action2.Params.Values.ToArray();
                                if (val1 != null && val2 != null)
                                {
                                    for (var cnt = 0; cnt < val1.Length; cnt++)
                                    {
                                        if (val1[cnt] != null && val2[cnt] != null)
                                        {
                                            if (val1[cnt].ToString() != val2[cnt].ToString())
                                            {
                                                match = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return match;
        }


        /// <summary>
        /// Searches without removing, so an existing record stays. Because the result code must
        /// match exactly, the same action reported with two different codes is held as two records.
        /// Returns true when a new record was added.
        /// </summary>
        public bool AddNotComplete(OwsAction command, CompletionCodeEnum result)
        {
            if (command.Params != null && command.Params.Values != null)
            {
                _logger.LogEnter(string.Format("---AddNotComplete {0}  {1}  res:{2}", _type, command.command, command.resultUrl) + " Params:" + string.Join(", ", command.Params.Values.ToArray()));
            }
            else
                _logger.LogEnter(string.Format("---AddNotComplete {0}  {1}  res:{2}", _type, command.command, command.resultUrl));
            bool res = SearchForFailedCommand(command, result, false);
            if (res)
                _logger.LogInfo(String.Format("---AddNotComplete {0}  not adding {1} res:{2}, exact match found", _type, command.command, result));
            else
            {
                // The new record goes to the tail, so earlier failures are checked first by later
                // searches.
                OwsFailedActionComplete act = new OwsFailedActionComplete(command, result);
                _failedQueue.Enqueue(act);
                _logger.LogInfo(String.Format("---_allFailedCompletionActions {0}  adding {1} res:{2}, new count={3}", _type, command.command, result, _failedQueue.Count));
            }
            _logger.LogExit(String.Format("---AddNotComplete {0}  {1} res:{2} returns {3}", _type, command.command, command.resultUrl, !res));
            return !res;
        }
    }
}

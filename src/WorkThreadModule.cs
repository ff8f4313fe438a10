/*
 * Runs device read commands on a worker thread while the calling thread keeps pumping window
 * messages. ExecutiveCommand queues a tagCommandEvent that carries its own completion event, then
 * wakes ThreadFunc through m_hThreadEvent. ThreadFunc drains the queue and calls dmm_read for each
 * command. It pushes a tagReturnStruct and then signals that command's event, after which the
 * caller pops the result. The queue, stack, result buffer and exit flag each use their own lock
 * object. m_objRead keeps ExecutiveCommand callers one at a time, so the result popped belongs to
 * the current caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Collections;

namespace Lorraria.DMM
{
    class tagCommandEvent
    {
        public tagCommandEvent() { }
        /// <summary>
        /// This is the event the worker sets once the result is pushed; ExecutiveCommand creates it
        /// and closes it afterwards.
        /// </summary>
        public IntPtr hEvent = IntPtr.Zero;
        public string strCommand;
        public string strEventName;
    };

     class tagReturnStruct
     {
          public tagReturnStruct(){}
          public int    nResultKey;
          /// <summary>
          /// The worker fills this text only when nResultKey is DMM_SUCCESS; otherwise it is empty.
          /// </summary>
          public string strResultValue;
     };

    class WorkThreadModule
    {
        //用于存放命令名队列  
        private Queue<tagCommandEvent> m_pQueue = new Queue<tagCommandEvent>();

        private Object m_obLockQueue = new Object();

        private Object m_obLockStr = new Object();

        /// <summary>
        /// This is a manual-reset event, created unsignaled; in this class only SetEventActive
        /// signals it.
        /// </summary>
        private IntPtr m_hEvent = DMMDeviceInterface.CreateEvent(IntPtr.Zero,
                                                 true, false, null);

        private Object m_objLockExit = new Object();

        private Object m_objRead = new Object();

        /// <summary>
        /// Auto-reset, so several signals sent before the worker waits wake it only once. That is
        /// why ThreadFunc drains the whole queue on each wake.
        /// </summary>
        private IntPtr m_hThreadEvent = DMMDeviceInterface.CreateEvent(IntPtr.Zero,
                                                           false, false, null);

        /// <summary>
        /// All bits set is the Win32 value meaning wait without a timeout.
        /// </summary>
        private UInt32 INFINITE = 0xFFFFFFFF;

        private Stack<tagReturnStruct> m_pStack = new Stack<tagReturnStruct>();

        private object m_objLockStack = new object();

        ~WorkThreadModule()
        {
            DMMDeviceInterface.CloseHandle(m_hEvent);
            m_hEvent = IntPtr.Zero;

            // The bExitThread setter signals m_hThreadEvent, so it has to run before that handle
            // is closed below.
            bExitThread = true;
            DMMDeviceInterface.CloseHandle(m_hThreadEvent);
            m_hThreadEvent = IntPtr.Zero;
        }

        /// <summary>  
        /// 将新的参数流插入队列中  
        /// </summary>  
        /// <param name="Param">命令</param>  
        public void EnQueue(tagCommandEvent Param)
        {
            lock (m_obLockQueue)
            {
                m_pQueue.Enqueue(Param);
            }
        }

        /// <summary>  
        /// 取出队敦的命令  
        /// </summary>  
        public tagCommandEvent DeQueue()
        {
            lock (m_obLockQueue)
            {
                // An empty queue returns null instead of throwing, so callers must check the
                // result.
                if (m_pQueue.Count > 0)
                {
                    return m_pQueue.Dequeue();
                }
                else
                {
                    return null;
                }
            }
        }


        public tagCommandEvent Peek()
        {
            lock (m_obLockQueue)
            {
                if (m_pQueue.Count > 0)
                {
                    return m_pQueue.Peek();
                }
                else
                {
                    return null;
                }
            }
        }

        //栈操作
        public void Push(tagReturnStruct pParam)
        {
            lock (m_objLockStack)
            {
                m_pStack.Push(pParam);
            }
        }

        public tagReturnStruct Pop()
        {
            lock (m_objLockStack)
            {
                // An empty stack returns null; ExecutiveCommand treats that as success with empty
                // text.
                if (m_pStack.Count > 0)
                {
                    return m_pStack.Pop();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>  
        /// 结果缓冲区  
        /// </summary>  
        public string StrResultBuffer
        {
            get 
            { 
                lock (m_obLockStr)
                {
                    return m_strResultBuf;
                }
            
            }
            set 
            { 
                lock (m_obLockStr)
                {
                    m_strResultBuf = value;
                }
            }
         
        }

        private string m_strResultBuf;

        //是否可插入执行命令  
        public void SetEventActive()
        {
            DMMDeviceInterface.SetEvent(m_hEvent);
        }

        //退出线程  
        private bool m_bExit;

        public bool bExitThread
        {
            get
            {
                bool bExit;
                lock (m_objLockExit)
                {
                    bExit = m_bExit;
                }
                return bExit;
            }
            set 
            {
                lock (m_objLockExit)
                {
                    m_bExit = value;
                    // Setting the event wakes a worker blocked in WaitForSingleObject, so it
                    // rechecks the flag and breaks out of its loop.
                    if (m_bExit)
                    {
                        //退出时确保线程能退出 
                        DMMDeviceInterface.SetEvent(m_hThreadEvent);
                    }
                }
            }
        }

        //执行命令  
        public int ExecutiveCommand(string strCommand, ref string strResult)
        {

            lock (m_objRead)
            {
                int nMessageResult = DMMResult.DMM_SUCCESS;
                // After exit is requested, the call returns success at once, queues nothing and
                // leaves strResult unchanged.
                if (m_bExit)
                {
                    return nMessageResult;
                }
                    
                long lTicks = DateTime.Now.Ticks;
                string strEventName = lTicks.ToString();

                // A manual-reset event stays signaled, so completion is still seen even if the
                // worker finishes before the wait below starts.
                IntPtr eventRead = DMMDeviceInterface.CreateEvent(IntPtr.Zero,
                                                          true, false, null);

       
                tagCommandEvent commandevent = new tagCommandEvent();
                commandevent.hEvent = eventRead;
                commandevent.strCommand = strCommand;
                commandevent.strEventName = strEventName;

                IntPtr event1 = eventRead;

                //发送命令  
                EnQueue(commandevent);
                //激活工作线程  
                DMMDeviceInterface.SetEvent(m_hThreadEvent);

                bool bFinish = false;
                // A quit message taken by the pump below, posted again once the command is done.
                bool bQuit = false;
                int nQuitCode = 0;

                uint nHandleCount = 1;
                const uint WM_QUIT = 0x0012;
                const uint PM_REMOVE = 1;
                const uint QS_ALLINPUT = 0x04FF;

                // The thread wakes for either the completion event or new input on its message
                // queue. Dispatching that input keeps its windows responsive while it is blocked.
                while (!bFinish)
                {                    
                    // event1 is passed by ref, so it is reset to the completion handle on every
                    // pass.
                    event1 = eventRead;
                    uint result = DMMDeviceInterface.MsgWaitForMultipleObjects(nHandleCount, ref event1, false, INFINITE, QS_ALLINPUT);
                    // A return equal to the handle count (1) means input arrived rather than
                    // completion.
                    if (result == nHandleCount)
                    {
                        WinMSG msg = new WinMSG();
                        while (DMMDeviceInterface.PeekMessage(ref msg, IntPtr.Zero, 0, 0, PM_REMOVE))
                        {
                            // A quit message stops this pump round and is kept for the main
                            // message loop, so the application still exits.
                            if (msg.message == WM_QUIT)
                            {
                                bQuit = true;
                                nQuitCode = msg.wParam;
                                break;
                            }
                            else
                            {
                                DMMDeviceInterface.TranslateMessage(ref msg);
                                DMMDeviceInterface.DispatchMessage(ref msg);
                            }
                        }
                    }
                    else if ((result >= 0) && (result < nHandleCount))
                    {
                        bFinish = true;
                        // The worker pushes the result before setting the event, so it is already
                        // on the stack here.
                        tagReturnStruct pResult = Pop();
                        if (pResult != null)
                        {
                            nMessageResult = pResult.nResultKey;
                            strResult = pResult.strResultValue;
                        }
                        else
                        {
                            nMessageResult = DMMResult.DMM_SUCCESS;
                            strResult = "";
                        }
                    }
                }
                if (bQuit)
                {
                    // Reposting the quit message once the command has finished lets the main
                    // message loop still end the application.
                    DMMDeviceInterface.PostQuitMessage(nQuitCode);
                }

                // The worker has already signaled this event, so the handle can be closed.
                DMMDeviceInterface.CloseHandle(eventRead);

                return nMessageResult;
            }

        }

        //线程工作函数  
        public void ThreadFunc(object data)
        {
            // The capacity of 496 goes to dmm_read by ref. It is reset before each call because
            // the callee can change it.
            int nSize = 496;
            StringBuilder strbuilder = new StringBuilder(nSize);
            while (!bExitThread)
            {
                // Blocks until ExecutiveCommand queues work or exit is requested.
                DMMDeviceInterface.WaitForSingleObject(m_hThreadEvent, INFINITE);
                //停止  
                if (bExitThread)
                {
                    break;
                }
                //一直读接收到的命令  
                while (!IsQueueEmpty())
                {
                    tagCommandEvent commandEvent = DeQueue();
                    if (commandEvent != null)
                    {
                        strbuilder.Clear();

                        int nResult = DMMResult.DMM_FAILURE;                        
                        // The finally block always pushes a result and sets the event, even when
                        // dmm_read throws. Without it, the caller would wait forever. On an
                        // exception, nResult stays DMM_FAILURE.
                        try
                        {
                            nSize = 496;
                            nResult = DMMDeviceInterface.dmm_read(commandEvent.strCommand, strbuilder, ref nSize);
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine("Exception: Work Thread Execute dmm_read Execption! " + ex.Message);
                        }
                        finally
                        {
                            //保存执行dmm_read命令返回结果
                            tagReturnStruct retStruct = new tagReturnStruct();
                            retStruct.nResultKey = nResult;
                            if (nResult == DMMResult.DMM_SUCCESS)
                            {
                                retStruct.strResultValue = strbuilder.ToString();
                                 
                            }
                            else
                            {
                              retStruct.strResultValue = "";
                            }

                            Push(retStruct);

                            //通知执行完成  
                            DMMDeviceInterface.SetEvent(commandEvent.hEvent);
                        }
                    }
                }
            }
            System.Console.WriteLine("the work thread exit!!");
        }

        //是否队列为空  
        public bool IsQueueEmpty()
        {
            if (m_pQueue.Count <= 0)
                return true;
            else
                return false;
        }
    }
}

/*
 * Runs an external console program with redirected stdin and stdout and moves text to and from it
 * on two background threads. Input queues strings in a locked list that the write thread drains in
 * order, polling every 100 ms while the list is empty. The read thread raises ConsoleOutput once
 * for each character it reads. Start calls Stop before it launches. Stop clears the running flag,
 * waits for the threads or forces them down, then kills the process. ProcessExited is raised only
 * when a thread loop ends in an exception while running is still set and the process has exited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace ZalveRo.Engines.IO
{
    /// <summary>
    /// Raised from the read thread, so handlers run off the caller's thread, once per character.
    /// </summary>
    delegate void PipeOutputEvent(object pipe, char chr);
    delegate void ProcessExitedEvent(object pipe, Exception ex);

    class Pipe : IDisposable
    {
        internal event PipeOutputEvent ConsoleOutput;
        internal event ProcessExitedEvent ProcessExited;

        /// <summary>
        /// Delay in milliseconds that both loops wait when there is nothing to read or write.
        /// </summary>
        const int SLEEPINTERVAL = 100;
        protected Process process;
        protected string applicationExe;
        protected string arguments;
        protected string workingFolder;
        protected bool running;
        /// <summary>
        /// FIFO queue of pending writes, shared by Input and the write thread. Every access locks
        /// the list itself.
        /// </summary>
        protected List<string> inputTexts = new List<string>();

        /// <summary>
        /// Count of read and write loops currently running, kept with Interlocked. Stop uses it to
        /// decide whether threads must be forced down.
        /// </summary>
        private int activeThreads = 0;
        private Thread writeThread;
        private Thread readThread;

        public Pipe(string appExe, string arguments = null, string workingFolder = null)
        {
            this.applicationExe = appExe;
            this.arguments = arguments;
            this.workingFolder = workingFolder;
            this.process = new Process();
        }

        internal void Start()
        {        
            // Stop runs first, and the queue is then cleared, so text queued for an earlier run is
            // not sent to the new process.
            this.Stop();
            lock (this.inputTexts)
                this.inputTexts.Clear();
                        
            ProcessStartInfo psi = process.StartInfo;
            psi.FileName = applicationExe;
            psi.Arguments = arguments;
            // Without an explicit folder, the program runs in the directory of its executable.
            psi.WorkingDirectory = string.IsNullOrEmpty(workingFolder) ? Path.GetDirectoryName(applicationExe) : workingFolder;
            Log(psi.WorkingDirectory);            
            // Redirecting the standard streams requires UseShellExecute to be false.
            psi.UseShellExecute = false;			
            psi.ErrorDialog = false;
            psi.CreateNoWindow = true;

            psi.RedirectStandardError = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            // Stdout is decoded as UTF-8. Stdin keeps the default encoding.
            psi.StandardOutputEncoding = Encoding.UTF8;

            this.process.Start();
            // Set before the threads start, because both loops exit as soon as it is false.
            this.running = true;

            this.readThread = new Thread(new ThreadStart(this.ExecuteRead));
            this.readThread.Name = "PipeReadThread";
            // Background threads do not keep the application alive at exit.
            this.readThread.IsBackground = true;
            this.readThread.Start();
            
            this.writeThread = new Thread(new ThreadStart(this.ExecuteWrite));
            this.writeThread.Name = "PipeWriteThread";
            this.writeThread.IsBackground = true;
            this.writeThread.Start();            
        }

        public void Stop()
        {            
            // Shutdown thread
            this.running = false;
            // Up to two rounds of forcing the threads. This is skipped when neither loop is
            // active.
            for (int i = 0; i < 2 && this.activeThreads > 0; i++)
            {
                this.ForceStopThread(this.readThread);
                this.ForceStopThread(this.writeThread);                
            }

            // Kill process
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    // Up to two kill attempts, stopping early once the process reports it has
                    // exited. If no process was ever started, HasExited throws and the catch
                    // absorbs it, so Stop can run before the first Start.
                    process.Refresh();
                    if (process.HasExited)
                        break;

                    process.Kill();

                    try
                    {
                        process.Close();
                    }
                    catch { }
                }
                catch (Exception e)
                {
                    Log(e.Message);
                }
            }
        }

        // In some Windows, thread.Join cause lock, we should abort when timeout
        private void ForceStopThread(Thread thread)
        {
            // Gives the thread 500 ms to finish on its own. After that it interrupts the thread
            // (which wakes a Sleep), aborts it, and waits another 500 ms. Errors from Interrupt
            // and Abort are ignored.
            if (thread == null ||
                thread.IsAlive == false ||
                thread.Join(500) == true) // thread exit by itself, return
                return;

            try
            {
                thread.Interrupt();
            }
            catch { }

            try
            {
                thread.Abort();
            }
            catch { }

            thread.Join(500);
        }

        public void Input(string inputText)
        {
            // Null or empty text is dropped. The write thread also treats an empty entry as
            // nothing to send.
            if (string.IsNullOrEmpty(inputText))
                return;

            // Text is written exactly as given, so callers must add any line terminator the
            // program expects.
            lock (this.inputTexts)
                this.inputTexts.Add(inputText);
        }

        private void CheckProcessExited(Exception exception)
        {
            // An exception while running is still true and the process is gone counts as an exit.
            // Exceptions after Stop has cleared running are not reported.
            if (this.running && this.process.HasExited &&
                this.ProcessExited != null)
            {
                try
                {
                    this.ProcessExited(this, exception);
                }
                catch { }
            }
        }

        protected void ExecuteRead()
        {
            Interlocked.Increment(ref this.activeThreads);
            try
            {
                while (this.running && this.process.HasExited == false)
                {
                    // Read blocks until a character arrives; -1 means end of stream. On -1, or
                    // when there is no ConsoleOutput handler, the character is not delivered and
                    // the loop sleeps one interval.
                    int readed = this.process.StandardOutput.Read();
                    if (readed != -1 && this.ConsoleOutput != null)
                    {
                        try
                        {
                            // Handler exceptions are swallowed so that a throwing subscriber does
                            // not end the read loop.
                            ConsoleOutput(this, (char)readed);
                        }
                        catch { }
                    }
                    else
                        Thread.Sleep(SLEEPINTERVAL);
                }
            }
            catch (Exception ex)
            {
                // Any read failure ends this thread for good. Only Start creates a new one.
                this.CheckProcessExited(ex);
            }
            finally
            {
                Interlocked.Decrement(ref this.activeThreads);
            }
        }

        protected void ExecuteWrite()
        {
            Interlocked.Increment(ref this.activeThreads);
            try
            {
                string inputText;
                while (this.running && this.process.HasExited == false)
                {
                    lock (this.inputTexts)
                    {
                        if (this.inputTexts.Count > 0)
                        {
                            // The oldest entry is taken under the lock and written outside it, so
                            // Input is not blocked while a write is in progress.
                            inputText = this.inputTexts[0];
                            this.inputTexts.RemoveAt(0);
                        }
                        else
                            inputText = null;
                    }

                    if (string.IsNullOrEmpty(inputText))
                        Thread.Sleep(SLEEPINTERVAL);
                    else
                        this.process.StandardInput.Write(inputText);
                }
            }
            catch (Exception ex)
            {
                this.CheckProcessExited(ex);
            }
            finally
            {
                Interlocked.Decrement(ref this.activeThreads);
            }
        }

        private void Log(object log)
        {

        }

        public void Dispose()
        {
            // Threads and the process are stopped before the Process object is released.
            this.Stop();
            this.process.Dispose();
        }
    }
}

/*
 * Polls a named memory-mapped region shared with another process every half second and mirrors the
 * XBOT preview positions it holds onto the main window. A named mutex, opened or created at
 * construction, serializes access to the region. Each poll takes the mutex, reads a count followed
 * by that many records, and releases it before handing the positions to the UI thread. A count of
 * -1 clears all previews, while 0 or any other non-positive count leaves them as they are.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Timers;
using System.IO.MemoryMappedFiles;
using System.IO;
using System.Threading;
using PMCLIB;

namespace NORDATIX
{
    class UiHelper
    {
        MainWindow _mainWindow;
        /// <summary>
        /// Shared by every instance, so the most recently constructed UiHelper decides which window
        /// the static helpers use.
        /// </summary>
        static MainWindow _staticWindow;

        System.Timers.Timer _memPollTimer;
        Mutex _mutex;

        internal UiHelper(MainWindow nordatix_ui_instance)
        {
            _mainWindow = nordatix_ui_instance;
            _staticWindow = nordatix_ui_instance;

            _memPollTimer = new System.Timers.Timer(500);
            _memPollTimer.Start();
            _memPollTimer.Elapsed += _memPollTimer_Elapsed;
            // Opening first and creating only when absent lets each process end up on the same
            // named mutex, whichever one starts first.
            Mutex.TryOpenExisting("pmiMemMapMsgMutex", out _mutex);
            if (_mutex == null)
            {
                _mutex = new Mutex(false, "pmiMemMapMsgMutex", out _);
            }
        }

        private void _memPollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer for the length of a poll keeps Elapsed handlers from overlapping
            // on the thread pool, and the restart at the end schedules the next poll 500 ms after
            // this one finishes.
            _memPollTimer.Stop();

            try
            {
                List<XBOTPreviewPos> previewXbotsList = new List<XBOTPreviewPos>();

                try
                {
                    // The region is 10000 bytes: a 4-byte count, then 20-byte records of an int id
                    // and two doubles, so at most (10000 - 4) / 20 = 499 records fit.
                    using (MemoryMappedFile mmf = MemoryMappedFile.CreateOrOpen("pmiMemMapMsg", 10000))
                    {
                        _mutex.WaitOne();

                        using (MemoryMappedViewStream mmvs = mmf.CreateViewStream())
                        {
                            BinaryReader br = new BinaryReader(mmvs);

                            int numXBOTs = 0;
                            // A failed read leaves the count at 0, which falls through to the last
                            // branch and only releases the mutex.
                            try { numXBOTs = br.ReadInt32(); } catch { }

                            if (numXBOTs > 0)
                            {
                                // Clear currently held XBOTs in XBOT List
                                ClearAllXBOTPreviews();

                                // The clear above runs on the UI thread while this process still
                                // holds the mutex. If a record read fails, the mutex is released
                                // and the exception is rethrown to the inner catch, leaving the
                                // previews cleared with none added.
                                try
                                {
                                    for (int i = 0; i < numXBOTs; i++)
                                    {
                                        XBOTPreviewPos currentXbot = new XBOTPreviewPos();
                                        currentXbot.XbotID = br.ReadInt32();
                                        currentXbot.XPosMeters = br.ReadDouble();
                                        currentXbot.YPosMeters = br.ReadDouble();
                                        previewXbotsList.Add(currentXbot);
                                    }
                                }
                                catch
                                {
                                    _mutex.ReleaseMutex();
                                    throw;
                                }

                                // Releasing before Dispatcher.Invoke keeps the other process from
                                // waiting on UI work. It must happen here on the polling thread,
                                // because a mutex is released by the thread that acquired it.
                                _mutex.ReleaseMutex();

                                // The positions were copied into previewXbotsList first, so the UI
                                // thread works from that list rather than from the shared region.
                                _mainWindow.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        foreach (XBOTPreviewPos newXBOTPos in previewXbotsList)
                                        {
                                            AddXBOTPreview(newXBOTPos.XbotID, newXBOTPos.XPosMeters, newXBOTPos.YPosMeters);
                                        }
                                    }
                                    catch (Exception) { }
                                });
                            }
                            else if (numXBOTs == -1)
                            {
                                // -1 clears every preview; the mutex is released first because the
                                // clear waits on the UI thread.
                                _mutex.ReleaseMutex();
                                ClearAllXBOTPreviews();
                            }
                            else
                            {
                                _mutex.ReleaseMutex();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                // clear preview xbots
                ClearAllXBOTPreviews();
            }

            _memPollTimer.Start();
        }

        /// <summary>
        /// It does not dispatch by itself, so it must run on the UI thread, as it does inside the
        /// poll handler's Invoke.
        /// </summary>
        private static void AddXBOTPreview(int xbotID, double xPositionMeters, double yPositionMeters)
        {
            _staticWindow.sharedXbotsGUIManager.ForcePreviewAtLocation(xbotID, xPositionMeters, yPositionMeters);

        }

        /// <summary>
        /// It dispatches to the UI thread by itself, so it can be called from the timer thread.
        /// </summary>
        private static void ClearAllXBOTPreviews()
        {
            _staticWindow.Dispatcher.Invoke(() =>
            {
                _staticWindow.sharedXbotsGUIManager.ClearXBOTPreviews();
            });
        }
    }
}

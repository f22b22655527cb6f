/*
 * Runs actions from other threads on one designated main thread. That thread must be stored in
 * main and must call Update regularly. Add blocks its caller until the action has run, while
 * AsyncAdd only enqueues it. On the main thread both run the action at once. Sleep and Lock keep
 * draining the queue while main waits, so workers blocked in Add can still finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class WorkQueue {
	/// <summary>
	/// Must be set to the thread that calls Update; while it is null, every caller is treated as a
	/// worker.
	/// </summary>
	public static Thread main;
	
	private static Queue<Action> work = new Queue<Action>();
	private static bool running = true;
	
	public static void CreateAsyncTask(ParameterizedThreadStart function, bool isBackground, object parameter) {
		var worker = new Thread(function);
		
		if (isBackground) {
			worker.IsBackground = isBackground;
		}
		
		worker.Start(parameter);
	}
	
	public static void CreateAsyncTask(ThreadStart function, bool isBackground) {
		var worker = new Thread(function);
		
		if (isBackground) {
			worker.IsBackground = isBackground;
		}
		
		worker.Start();
	}
	
	public static void ThreadSleep(int ms) {
		Thread.Sleep(ms);
	}

	public static void Sleep(int ms) {
		var thread = Thread.CurrentThread;
		
		if (thread == main) {
			Update(); // we can't block main thread, just deadlock
		}
		
		ThreadSleep(ms);
	}
	
	public static void Lock(object lockobj, Action task) {
		var thread = Thread.CurrentThread;
		
		if (thread != main) {
			lock (lockobj) {
				task();
			}
		} else {
			while (true) {
				bool locked = Monitor.TryEnter(lockobj);
				
				if (locked) {
					try {
						task();
					} finally {
						Monitor.Exit(lockobj);
					}
					break;
				} else {
					Update();
					ThreadSleep(1);
				}
			}
		}
	}
	
	public static void Add(Action task) {
		var thread = Thread.CurrentThread;
		
		if (thread == main) {
			task();
			return;
		}
		
		if (!running) {
			return;
		}
		
		bool done = false;
		
		Action kernel = delegate() {
			task();
			done = true;
		};
		
		lock (work) {
			work.Enqueue(kernel);
		}
		
		// Polls every 2 ms until the main thread has run the action through Update.
		do {
			ThreadSleep(2);
		} while (!done);
	}
	
	public static void AsyncAdd(Action task) {
		var thread = Thread.CurrentThread;
		
		if (thread == main) {
			task();
			return;
		}

		lock (work) {
			work.Enqueue(task);
		}
	}
	
	/// <summary>
	/// Runs at most one action per call, outside the lock, so that action can enqueue more work.
	/// </summary>
	public static int Update() {
		int done = 0;
		Action action = null;
		
		lock (work) {
			if (work.Count > 0) {
				action = work.Dequeue();
			}
		}
		
		if (action != null) {
			action();
			done++;
		}
		
		return done;
	}
	
	public static void Shutdown() {
		running = false;
		
		while (Update() > 0) {
		}
	}
}

// Stand-in for the engine's Screen, the player window: a fixed 1920x1080 display and window. The code's screen
// mode settings are kept (fullScreen follows fullScreenMode, as in the engine); moving the main window keeps its
// position and completes on the next frame. Also the awaiter the engine gives every AsyncOperation.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public struct DisplayInfo
    {
        public string name;
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static DisplayInfo mainWindowDisplayInfo => new DisplayInfo { name = "Display 1", width = width, height = height };
        public static Vector2Int mainWindowPosition { get; private set; }

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        /// <summary> Setting true picks the full-screen window mode, false the windowed mode. </summary>
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set
            {
                if (value == fullScreen) return;
                fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
            }
        }

        /// <summary> Moves the main window to the position on the display; completes on the next frame. </summary>
        public static AsyncOperation MoveMainWindowTo(ref DisplayInfo display, Vector2Int position)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineLoop.Do_OnNextFrame(() => { mainWindowPosition = position; operation.Do_Complete(); });
            return operation;
        }
    }

    public static class AsyncOperationAwaitableExtensions
    {
        public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation operation) => new AsyncOperationAwaiter(operation);
    }

    /// <summary> Lets async code await an AsyncOperation: the continuation runs when the operation completes. </summary>
    public readonly struct AsyncOperationAwaiter : INotifyCompletion
    {
        readonly AsyncOperation operation;
        internal AsyncOperationAwaiter(AsyncOperation operation) { this.operation = operation; }
        public bool IsCompleted => operation.isDone;
        public void GetResult() { }
        public void OnCompleted(Action continuation)
        {
            if (operation.isDone) continuation();
            else operation.completed += _ => continuation();
        }
    }
}

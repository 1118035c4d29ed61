/*
 * Progress dialog state. It closes itself once Progress reaches Denominator or when the user
 * cancels, and on cancel it runs CancelCallback before closing.
 */
using Stylet;

namespace RICBox.ViewModels
{
    public class DownloadProgressViewModel : Screen
    {
        private long _progress = 0;
        private long _denominator = 1;
        private string? _message;

        public DownloadProgressViewModel()
        {
        }

        public void Cancel()
        {
            CancelCallback?.Invoke();
            RequestClose();
        }

        public Action? CancelCallback { get; set; }

        public long Progress
        {
            get => _progress;
            set
            {
                // Negative values are stored as 0. A value equal to or above Denominator requests
                // close, so Denominator has to be set before Progress.
                SetAndNotify(ref _progress, Math.Clamp(value, 0, long.MaxValue));
                if (value >= Denominator)
                {
                    RequestClose();
                }
            }
        }

        public long Denominator
        {
            get => _denominator;
            // Clamped to at least 1. With the default of 1, a Progress of 1 already closes the
            // dialog.
            set => SetAndNotify(ref _denominator, Math.Clamp(value, 1, long.MaxValue));
        }

        public string? Message
        {
            get => _message;
            set => SetAndNotify(ref _message, value);
        }
    }
}

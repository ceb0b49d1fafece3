/*
 * Holds a titled count out of a total and exposes their ratio as Progress. Change notifications
 * are raised through the MvvmHelpers ObservableObject base.
 */
using MvvmHelpers;

namespace DrameMex.Mobile.Models
{
    public class RoundTotalModel : ObservableObject
    {
        private string _title;
        private int? _count;
        private int? _total;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public int? Count
        {
            get => _count;
            set
            {
                // Progress has no setter, so Count and Total must raise its change notice
                // themselves. It is raised even when SetProperty finds the value unchanged.
                SetProperty(ref _count, value);
                OnPropertyChanged(nameof(Progress));
            }
        }

        public int? Total
        {
            get => _total;
            set
            {
                SetProperty(ref _total, value);
                OnPropertyChanged(nameof(Progress));
            }
        }

        public float? Progress
        {
            get
            {
                // A null value makes these comparisons false, so Progress is then 0. For example,
                // Count 3 and Total 4 give 0.75, Count 5 and Total 0 give 0, and Count 6 and Total
                // 4 give 1.5, since nothing caps the result.
                if (Total > 0 && Count > 0)
                {
                    return (float)((double)Count / Total);
                }
                else
                {
                    return 0f;
                }
            }
        }
    }
}

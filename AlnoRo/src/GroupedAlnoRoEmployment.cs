/*
 * One group of the assignment list: its employments plus two heading names, with LongName read by
 * the tests as the group's title.
 */
using System.Collections.ObjectModel;

namespace AlnoRo
{
    public class GroupedAlnoRoEmployment : ObservableCollection<AlnoRoEmployment>
    {
        public string LongName { get; set; }
        public string ShortName { get; set; }
    }
}

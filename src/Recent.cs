/*
 * Fixed-size, most-recent-first list seeded from the settings' str_data values, with empty strings
 * marking unused slots.
 */
using System;
using System.Linq;

namespace QuaroLor
{
    class Recent
    {

        string[] recentList;
        int maxSize;

        public Recent(Settings[] recents)
        {

            this.maxSize = recents.Count();
            recentList = new String[maxSize];
            this.clear();

            int index = 0;
            foreach (Settings s in recents)
            {
                // Non-empty entries are packed to the front in input order.
                if (s.str_data != "") recentList[index++] = s.str_data;
            }
        }

        public bool add(String recent)
        {

            for (int x = 0; x < maxSize; x++)
            {
                if (recentList[x] == recent)
                    return false;
            }

            // Shifts each entry down one, dropping the last: [a,b,c] plus d gives [d,a,b]. A
            // duplicate returned false above without reordering.
            for (int x = maxSize - 1; x > 0; x--)
            {
                recentList[x] = recentList[x - 1];
            }

            recentList[0] = recent;
            return true;

        }

        public void clear()
        {
            for (int x = 0; x < maxSize; x++) recentList[x] = "";
        }

        public String[] getList()
        {
            return recentList;
        }

    }

}

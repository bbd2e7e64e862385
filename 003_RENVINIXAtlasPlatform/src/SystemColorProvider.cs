/*
 * Hands out colours from the system palette so that the least-used colour goes next, keeping a
 * count of how many holders each colour has. TryTakeColor lets a caller ask for a particular
 * colour and grants it only if that colour is among the least used. ReleaseColor gives one use
 * back.
 */
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Platform
{
    public class SystemColorProvider : ICompositeSessionContainerColorProvider, ISystemColorProvider, ICompositeSessionColorProvider, IParameterColorProvider
    {
        /// <summary>
        /// Runs parallel to the palette: entry i is the number of current users of palette colour
        /// i.
        /// </summary>
        private int[] defaultSystemColorsTimesUsed;
        private readonly object colorSyncLock = new object();

        public SystemColorProvider()
        {
            DefaultSystemColorPalette = AtlasColors.AtlasSystemColours;
            defaultSystemColorsTimesUsed = new int[DefaultSystemColorPalette.Length];
        }

        public AtlasColor[] DefaultSystemColorPalette { get; }

        public void ReleaseColor(AtlasColor color)
        {
            if (color == default)
            {
                return;
            }

            var index = DefaultSystemColorPalette.FindIndex(c => c == color);

            if (index == -1)
            {
                return;
            }

            // Counts never drop below zero, so releasing a colour more times than it was taken has
            // no further effect.
            if (defaultSystemColorsTimesUsed[index] > 0)
            {
                defaultSystemColorsTimesUsed[index]--;
            }
        }

        public void Reset()
        {
            lock (colorSyncLock)
            {
                defaultSystemColorsTimesUsed = new int[DefaultSystemColorPalette.Length];
            }
        }

        public AtlasColor TakeNextColor()
        {
            lock (colorSyncLock)
            {
                var index = GetNextIndex();
                defaultSystemColorsTimesUsed[index]++;

                return DefaultSystemColorPalette[index];
            }
        }

        public bool TryTakeColor(AtlasColor color)
        {
            if (color == default)
            {
                return false;
            }

            var index = DefaultSystemColorPalette.FindIndex(c => c == color);

            if (index == -1)
            {
                return false;
            }

            var count = defaultSystemColorsTimesUsed[index];
            var minCount = defaultSystemColorsTimesUsed.Min();

            // A colour is granted only when its count equals the current minimum. For example,
            // counts [2, 1, 1] allow the second or third colour to be taken but refuse the first.
            var taken = count <= minCount;

            if (taken)
            {
                defaultSystemColorsTimesUsed[index]++;
            }

            return taken;
        }

        private int GetNextIndex()
        {
            var index = 0;
            for (var i = 0; i < defaultSystemColorsTimesUsed.Length; i++)
            {
                // The strict less-than keeps the lowest index among colours with equal counts; for
                // example, counts [1, 0, 0] pick index 1.
                if (defaultSystemColorsTimesUsed[i] < defaultSystemColorsTimesUsed[index])
                {
                    index = i;
                }
            }

            return index;
        }
    }
}

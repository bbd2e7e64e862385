/*
 * Saves and restores a window's size, position and state through the configuration service, under
 * a per-window settings category and the layout subcategory. A window must first be registered
 * with its category through RegisterWindow. LoadLayout and SaveLayout look that category up and
 * log an error and do nothing if the window is null, unregistered, or registered with an empty
 * category. Loading applies the stored values, centres the window on the primary screen when no
 * position was saved, then shrinks and moves it to fit the virtual screen. Windows that also
 * implement IWindowLayoutFullScreen have their full-screen flag and pre-full-screen state and size
 * stored too, and UpdateLayout switches them in and out of full screen.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Windows;

using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    internal sealed class WindowLayoutSerializer : IWindowLayoutSerializer
    {
        private readonly IConfigurationService configurationService;
        private readonly IDisplayEnvironmentInfoProvider displayEnvironmentInfoProvider;
        private readonly ILogger logger;
        /// <summary>
        /// Entries are only ever added, never removed, so a window stays registered for the
        /// serializer's lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<IWindowLayout, string> settingsCategoriesByWindow;

        public WindowLayoutSerializer(ILogger logger, IConfigurationService configurationService, IDisplayEnvironmentInfoProvider displayEnvironmentInfoProvider)
        {
            this.logger = logger;
            this.configurationService = configurationService;
            this.displayEnvironmentInfoProvider = displayEnvironmentInfoProvider;
            settingsCategoriesByWindow = new ConcurrentDictionary<IWindowLayout, string>();
        }

        /// <summary>
        /// Order matters here: stored values are applied first, then the size is clipped using the
        /// restored position, then the position is pulled back into view.
        /// </summary>
        public void LoadLayout(IWindowLayout window)
        {
            string settingsCategory;

            if (!TryGetWindowSettingCategory(window, out settingsCategory))
            {
                logger.Error("Failed to load layout for window: {0}", window.Title);

                return;
            }

            LoadLayout(window, settingsCategory);
            SizeWindowToFitScreen(window);
            MoveWindowIntoView(window);
            logger.Trace("Layout loaded for window: {0}", window.Title);
        }

        /// <summary>
        /// The first registration wins. Registering the same window again keeps the original
        /// category and only logs an error.
        /// </summary>
        public void RegisterWindow(IWindowLayout window, string settingsCategory)
        {
            if (settingsCategoriesByWindow.TryAdd(window, settingsCategory))
            {
                logger.Trace("Registered window {0} for layout serialization.", window.Title);
            }
            else
            {
                logger.Error("Failed to register window {0} for layout serialization as it was already registered.", window.Title);
            }
        }

        public void SaveLayout(IWindowLayout window)
        {
            string settingsCategory;

            if (!TryGetWindowSettingCategory(window, out settingsCategory))
            {
                logger.Error("Failed to save layout for window: {0}", window.Title);

                return;
            }

            // Convert.ToInt32 rounds doubles to the nearest even integer, so 100.5 is stored as
            // 100 and 101.5 as 102.
            WriteLayoutSetting(settingsCategory, PlatformResources.SettingHeight, Convert.ToInt32(window.Height));
            WriteLayoutSetting(settingsCategory, PlatformResources.SettingWidth, Convert.ToInt32(window.Width));
            WriteLayoutSetting(settingsCategory, PlatformResources.SettingTop, Convert.ToInt32(window.Top));
            WriteLayoutSetting(settingsCategory, PlatformResources.SettingLeft, Convert.ToInt32(window.Left));
            // WindowState is stored as its enum number, which LoadLayout casts back.
            WriteLayoutSetting(settingsCategory, PlatformResources.SettingWindowState, Convert.ToInt32(window.WindowState));
            // For windows that don't support full screen the as-cast yields null, and
            // SaveLayoutFullScreen returns at once.
            SaveLayoutFullScreen(window as IWindowLayoutFullScreen, settingsCategory);
            logger.Trace("Layout saved for window: {0}", window.Title);
        }

        public void UpdateLayout(IWindowLayout window)
        {
            // Only full-screen-capable windows react; for any other window the cast gives null and
            // nothing changes.
            UpdateLayoutFullScreen(window as IWindowLayoutFullScreen);
        }

        private bool GetLayoutSetting(string settingsCategory, string setting, out int value)
        {
            value = 0;

            return configurationService.TryGetInt32Value(settingsCategory, PlatformResources.SettingsSubCategoryLayout, setting, out value);
        }
        private bool GetLayoutSetting(string settingsCategory, string setting, out bool value)
        {
            return configurationService.TryGetBooleanValue(settingsCategory, PlatformResources.SettingsSubCategoryLayout, setting, out value);
        }

        /// <summary>
        /// Each setting is applied only if it is present, so a missing entry leaves the window's
        /// current value. Height and width are read before top and left because the centring
        /// fallback uses the window's size.
        /// </summary>
        private void LoadLayout(IWindowLayout window, string settingsCategory)
        {
            int value;

            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingHeight, out value))
            {
                window.Height = value;
            }
            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingWidth, out value))
            {
                window.Width = value;
            }
            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingTop, out value))
            {
                window.Top = value;
            }
            else
            {
                // With no saved top, a 1080-high primary screen and a 600-high window give (1080 -
                // 600) / 2 = 240.
                window.Top = TryCalculateCenterScreen(displayEnvironmentInfoProvider.PrimaryScreenHeight, window.Height);
            }
            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingLeft, out value))
            {
                window.Left = value;
            }
            else
            {
                window.Left = TryCalculateCenterScreen(displayEnvironmentInfoProvider.PrimaryScreenWidth, window.Width);
            }
            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingWindowState, out value))
            {
                window.WindowState = (WindowState)value;
            }

            LoadLayoutFullScreen(window as IWindowLayoutFullScreen, settingsCategory);
        }

        /// <summary>
        /// Returns half the leftover space, truncated to int, or 0 when the window is at least as
        /// large as the screen. For example, a 1920 screen with a 2000 window gives -40, which is
        /// clamped to 0.
        /// </summary>
        private int TryCalculateCenterScreen(double screenSize, double windowSize)
        {
            double tryCalculateCenter = (screenSize - windowSize) / 2;

            return tryCalculateCenter > 0 ? (int)tryCalculateCenter : 0;
        }

        private void LoadLayoutFullScreen(IWindowLayoutFullScreen window, string settingsCategory)
        {
            if (window == null)
            {
                return;
            }

            bool isFullScreen;

            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingWindowIsFullScreen, out isFullScreen))
            {
                window.IsFullScreen = isFullScreen;
            }

            int value;

            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingWindowStatePrevious, out value))
            {
                // Any negative stored value means no previous state and maps back to null,
                // matching the -1 written by SaveLayoutFullScreen.
                window.PreviousWindowState = value < 0 ? null : (WindowState?)value;
            }
            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingWindowWidthPrevious, out value))
            {
                window.PreviousWidth = value;
            }
            if (GetLayoutSetting(settingsCategory, PlatformResources.SettingWindowHeightPrevious, out value))
            {
                window.PreviousHeight = value;
            }
        }
        /// <summary>
        /// A top or left before the virtual screen origin is clamped to that origin. One within 10
        /// units of the far edge (the virtual size minus the absolute origin offset) is reset to 0.
        /// Finally, if more than half the window lies past the virtual size, it is shifted so its
        /// far edge meets that size. For example, with a virtual height of 1080 at origin 0, a top
        /// of 800 and a height of 600 give 800 + 300 &gt; 1080, so the top becomes 480.
        /// </summary>
        private void MoveWindowIntoView(IWindowLayout window)
        {
            double virtualScreenHeight = displayEnvironmentInfoProvider.VirtualScreenHeight;
            double virtualScreenWidth = displayEnvironmentInfoProvider.VirtualScreenWidth;
            double virtualScreenHeightFromVirtualScreenTop = virtualScreenHeight - Math.Abs(displayEnvironmentInfoProvider.VirtualScreenTop);
            double virtualScreenWidthFromVirtualScreenLeft = virtualScreenWidth - Math.Abs(displayEnvironmentInfoProvider.VirtualScreenLeft);

            if (window.Top < displayEnvironmentInfoProvider.VirtualScreenTop)
            {
                window.Top = displayEnvironmentInfoProvider.VirtualScreenTop;
            }
            else if (window.Top > virtualScreenHeightFromVirtualScreenTop - 10)
            {
                window.Top = 0;
            }

            if (window.Left < displayEnvironmentInfoProvider.VirtualScreenLeft)
            {
                window.Left = displayEnvironmentInfoProvider.VirtualScreenLeft;
            }
            else if (window.Left > virtualScreenWidthFromVirtualScreenLeft - 10)
            {
                window.Left = 0;
            }

            if (window.Top + window.Height / 2 > virtualScreenHeight)
            {
                window.Top = virtualScreenHeight - window.Height;
            }

            if (window.Left + window.Width / 2 > virtualScreenWidth)
            {
                window.Left = virtualScreenWidth - window.Width;
            }
        }
        private void SaveLayoutFullScreen(IWindowLayoutFullScreen window, string settingsCategory)
        {
            if (window == null)
            {
                return;
            }

            // A missing previous state is written as -1 so that loading can restore it as null.
            int value = window.PreviousWindowState.HasValue ? (int)window.PreviousWindowState.Value : -1;

            WriteLayoutSetting(settingsCategory, PlatformResources.SettingWindowStatePrevious, value);
            WriteLayoutSetting(settingsCategory, PlatformResources.SettingWindowWidthPrevious, Convert.ToInt32(window.PreviousWidth));
            WriteLayoutSetting(settingsCategory, PlatformResources.SettingWindowHeightPrevious, Convert.ToInt32(window.PreviousHeight));
            WriteLayoutSetting(settingsCategory, PlatformResources.SettingWindowIsFullScreen, window.IsFullScreen);
        }
        /// <summary>
        /// Shrinks the height or width so the window ends at the virtual screen size, measured from
        /// its current top or left. For example, a top of 200 and a height of 1000 on a 1080-high
        /// virtual screen give a height of 880. The position is not changed here.
        /// </summary>
        private void SizeWindowToFitScreen(IWindowLayout window)
        {
            //size window to fit
            double virtualScreenHeight = displayEnvironmentInfoProvider.VirtualScreenHeight;
            double virtualScreenWidth = displayEnvironmentInfoProvider.VirtualScreenWidth;

            if (window.Top + window.Height > virtualScreenHeight)
            {
                logger.Information("Resizing window: {0} height from {1} to {2} as it exceeded the screen dimensions.", window.Title, window.Height.ToString(CultureInfo.InvariantCulture),
                                   virtualScreenHeight.ToString(CultureInfo.InvariantCulture));

                window.Height = virtualScreenHeight - window.Top;
            }
            if (window.Left + window.Width > virtualScreenWidth)
            {
                logger.Information("Resizing window: {0} width from {1} to {2} as it exceeded the screen dimensions.", window.Title, window.Width.ToString(CultureInfo.InvariantCulture),
                                   virtualScreenWidth.ToString(CultureInfo.InvariantCulture));

                window.Width = virtualScreenWidth - window.Left;
            }
        }
        /// <summary>
        /// Each failure logs its own reason. On failure the out category is empty or null, so
        /// callers must check the return value before using it.
        /// </summary>
        private bool TryGetWindowSettingCategory(IWindowLayout window, out string settingsCategory)
        {
            if (window == null)
            {
                logger.Error("Failed to get window layout settings category because the specified window is NULL.");
                settingsCategory = string.Empty;

                return false;
            }
            if (!settingsCategoriesByWindow.TryGetValue(window, out settingsCategory))
            {
                logger.Error("Failed to get window layout settings category for window: {0} as it was not registered.", window.Title);

                return false;
            }
            if (string.IsNullOrEmpty(settingsCategory))
            {
                logger.Error("Failed to get window layout setting category for window: {0} as it's registration contained an empty settings category.", window.Title);

                return false;
            }

            return true;
        }
        private void UpdateLayoutFullScreen(IWindowLayoutFullScreen window)
        {
            if (window == null)
            {
                return;
            }

            // Entering full screen saves the current state and size first. Passing through Normal
            // makes the Maximized assignment a real change even when the window was already
            // maximised.
            if (window.IsFullScreen)
            {
                window.PreviousWindowState = window.WindowState;
                window.PreviousHeight = window.Height;
                window.PreviousWidth = window.Width;
                window.WindowState = WindowState.Normal; //Required for update to size/position properly
                window.WindowState = WindowState.Maximized;
            }
            else
            {
                // On leaving full screen, the saved state and size are restored once and the saved
                // state is cleared, so a second exit falls back to Normal. In either case the
                // window is then fitted to the virtual screen.
                if (window.PreviousWindowState.HasValue)
                {
                    window.WindowState = window.PreviousWindowState.Value;
                    window.Height = window.PreviousHeight;
                    window.Width = window.PreviousWidth;
                    window.PreviousWindowState = null;
                }
                else
                {
                    window.WindowState = WindowState.Normal;
                }

                SizeWindowToFitScreen(window);
            }
        }
        /// <summary>
        /// Both overloads write into the layout subcategory and pass true as the last argument of
        /// WriteValue.
        /// </summary>
        private void WriteLayoutSetting(string settingsCategory, string setting, int value)
        {
            configurationService.WriteValue(settingsCategory, PlatformResources.SettingsSubCategoryLayout, setting, value, true);
        }
        private void WriteLayoutSetting(string settingsCategory, string setting, bool value)
        {
            configurationService.WriteValue(settingsCategory, PlatformResources.SettingsSubCategoryLayout, setting, value, true);
        }
    }
}

/*
 * Writes a fixed, Base64-embedded registry template to printconfigtemplate.reg in TEMP and returns
 * that path. When writing fails, it returns an empty string and puts the exception message in
 * LastErrorMessage. PrinterInstaller then fills in the printer name in the template and imports
 * the result.
 */
using System;
using System.IO;

namespace PaperCutPrinterInstallation
{
    internal class PrinterSettings
    {
        /// <summary>
        /// Read from TEMP once, when the type is initialized. If TEMP is unset, the null
        /// concatenates as empty and the path becomes "\printconfigtemplate.reg" at the root of the
        /// current drive.
        /// </summary>
        private static readonly string RegFilePath = Environment.GetEnvironmentVariable("TEMP") + "\\printconfigtemplate.reg";

        /// <summary>
        /// Decoded again on every access. The bytes are written unchanged, so the file gets exactly
        /// the encoded content, line endings and text encoding included, with no conversion.
        /// </summary>
        private byte[] settingsAsByteArray => Convert.FromBase64String(settingsAsBase64);

        /// <summary>
        /// Declared nullable, but it always returns either the template path or an empty string,
        /// which the caller tests with IsNotNullOrEmpty.
        /// </summary>
        internal string? CreateSettingsFile()
        {
            return WriteSettingsToFile();
        }

        private string WriteSettingsToFile()
        {
            try
            {
                // WriteAllBytes replaces any existing file, so each call writes a fresh template.
                File.WriteAllBytes(RegFilePath, settingsAsByteArray);
                return RegFilePath;
            }
            catch (Exception e)
            {
                // Typical causes are a missing or unwritable TEMP directory; the message is kept
                // for display, not rethrown.
                LastErrorMessage = e.Message;
            }

            // An empty string signals failure to the caller.
            return string.Empty;
        }

        /// <summary>
        /// Set only on failure and never cleared; PrinterInstaller creates a new instance for each
        /// template write.
        /// </summary>
        internal string LastErrorMessage = string.Empty;
        /// <summary>
        /// Editing the content means re-encoding the whole file. PrinterInstaller's substitution
        /// and key check need the decoded text to contain PRINTERNAMEVARIABLE and a line starting
        /// with "[HKEY".
        /// </summary>
        private string settingsAsBase64 = "V2luZG93cyBSZWdpc3RyeSBFZGl0b3IgVmVyc2lvbiA1LjAwDQoNCltIS0VZX0xPQ0FMX01BQ0hJTkVcU09GVFdBUkVcWGVyb3hcUHJpbnRlckRyaXZlclxWNS4wXFBSSU5URVJOQU1FVkFSSUFCTEVcRGV2aWNlU2V0dGluZ3NdDQoiWHJ4RGV2aWNlU2V0dGluZ3NUaW1lc3RhbXAiPWhleChiKToyMCxhZSw0Niw2MywwMCwwMCwwMCwwMA0KIkNhY2hlZFhyeERldmljZVNldHRpbmdzIj1oZXg6MTAsMDAsMDAsMDAsMDEsMDAsMDcsMjAsNDcsMTYsYjAsMDQsMDAsMDAsMDAsMDAsXA0KICA0ZCw1Myw0Myw0NiwwMCwwMCwwMCwwMCw0MCwwMywwMCwwMCwwMCwwMCwwMCwwMCwyYywwMCwwMCwwMCwwMCwwMCwwMCwwMCwwMyxcDQogIDAxLDAxLDAwLDAxLDAwLDAwLDAwLDM5LDMwLDAwLDAwLDUyLDAwLDAwLDAwLDAxLDAwLDAxLDAwLGY5LDA1LDAwLDAwLDAwLDAwLFwNCiAgMDAsMDAsMDAsMDAsMDAsMDAsMDAsMDAsMDAsMDAsMmYsMmYsNTUsNmUsNjMsNmYsNmQsNzAsNzIsNjUsNzMsNzMsNjUsNjQsMmQsXA0KICA0NCw2MSw3NCw2MSwyZiwyZiwwMCxjYiw1MSwxMSw3OSxlNiwwMixmOSwwNSw0Myw0Yiw5NSw1NCw0ZCw0OCw5NCw2MSwxMCw3ZSxcDQogIGJlLDc3LGJmLGI1LGQ0LGVjLDA3LGZmLDIyLGQzLGQ2LDA4LGRiLGNhLGM0LDdmLDUzLDIzLDU4LDhiLDk2LGE1LDQ1LDQ0LDNiLFwNCiAgMTgsMDQsMjUsMjUsMTUsODUsOGEsYWMsMjQsMTEsMDQsZjksNTcsOTksMTUsMmEsOTEsMDQsMWQsZmIsMDMsNDMsYmEsNzYsYTgsXA0KICA0MyxkMCwyMSw4MixmMiwxMiwxZSxiYSw3NCw2OCxmYiw5MSwzMiwwYiwyMywzNSw2OCxlNiw5ZCxmOSw1YywwZiw1ZCxkYSwwZixcDQogIGY2LDc5LDc2LGU2LDlkLDc5LDY3LDllLDk5LDZmLDQzLDc1LGY1LDRkLGUxLGFjLDA5LDE3LGY0LDA5LGQ1LDQ1LGEyLGExLGJhLFwNCiAgYzYsNjgsYjIsNDMsM2YsNTIsODEsMjksM2YsZGIsMWEsYTMsYTYsZGEsMDcsMTgsYjgsMmQsMDUsMDQsNTcsOGQsZTUsNmYsYjcsXA0KICAxMCwwYyw1MSwxOCw5ZCwzMSxkNywxNCw3Ziw4MSxkMSwzMSw1Ziw3ZCwzNiw3ZSwyZCwyNCwzZSw4OSw5Myw1Myw0Yyw3Myw5MCxcDQogIGUwLDhlLGY1LDM5LGEzLGVhLDMzLDQ1LDkyLGJiLDk5LDczLDNmLDEyLDFlLGRmLDRhLDkwLGU0LDU4LGZlLDI0LDhmLGEwLGQ1LFwNCiAgYjUsZmMsY2QsMGUsODIsMWMsZTEsMzksY2MsNTMsZTUsY2MsZDksMDAsYzEsYTAsZDQsZjUsODIsZWIsNGEsMTEsZmIsMGMsYzcsXA0KICBhZSwxNCwzZSxjNixmYyxhMSxlNCw3Ziw5ZSw0YixiMCw0MixlYyxlNSw5YyxlNywxYiwxMixmNiwzYyxjYSxlMywyMiwwMyxjZCxcDQogIDY4LDQ1LDI3LGRhLGQxLDhkLDAwLDQyLDM4LDgzLDE4LDVhLDEwLGM1LDI5LGI0LGUxLDM0LDU5LGY2LDYyLDE3LDhhLDUxLDQxLFwNCiAgOGYsMTksYjEsMDEsMTQsMzksYTIsMmEsMzQsOTEsYzEsMDcsZGIsNzMsYmEsMTQsM2IsYmYsOWQsZTAsYTIsZjAsZWMsNDIsODIsXA0KICA0Niw3Yiw2NCxjMiwwZCw2Nyw5OSw0MSw4ZCxlYSwxMSxmNywwNiw3Niw1ZiwxMCw5ZSxjMSwzYywyZSw3NSwzZSxjZSwyNyxiOCxcDQogIGU0LGVhLDU1LDliLGVjLDlkLDJlLDE1LGQ2LDg0LDAzLDM4LDA0LDczLDQ0LGJhLGNmLGRjLDRjLDEwLGIwLGM5LDc5LDg2LGU2LFwNCiAgYTAsOWUsZWIsNDYsMTksMmEsYjksZDgsY2IsNWUsODYsOGYsOGUsOTIsNWMsYzksM2YsY2IsMWEsY2UsODgsMGUsNTMsYWMsYzMsXA0KICAwZCxhOSwyMSxjMCwzNSw3YywxNyxmYiw3YixiNixjZiwwYSw5Ziw2NixmZSw0MyxmOCwxYyxmMywzOSxlMSw2MCw5ZCxiZixmOCxcDQogIGE0LGE3LDY5LGM1LDE0LGM1LDU0LGM1LDU1LDhhLGVmLDEyLDRhLDdkLDM2LDYyLDhhLGI4LGIyLDQyLGI1LGQ2LGU1LDY3LDk3LFwNCiAgNWYsMTUsY2EsOTQsOGEsOTIsNzksNjIsYWUsZjAsNDksMTYsZDYsMjcsZmMsMjcsZjMsMjQsZDcsNmUsNTcsZDgsZGIsYWUsNWUsXA0KICBhZixjZCwzZSw2NyxlOSxhYSwyMSxjZixkNixlZiw5MSw4MSw4NCxmMyw4YSw2NywxYixmNCxjOCxhMiwzNCwxNixlNCxjNiw2ZSxcDQogIDdiLGIzLGZlLDIwLGFhLDhkLGYzLDU0LDhjLGE3LDY5LDgxLGQ2LGRlLDYxLDRmLGVkLDI0LGJkLDhiLDUwLDQ1LDZiLDUyLDQ2LFwNCiAgNTgsODIsNTIsZmEsMmUsNDYsM2QsMmQsNGYsMjksNjEsMDksYWEsOTcsNTksMmIsNTAsNGIsZjYsN2QsYjQsNTYsMGQsYTgsYjEsXA0KICAwYiwyNyw3MywwZCxmZSwyMyw0NywwOSxiNixjMSxiNCxjYixiYyxjZixmMyxiYyw2ZixhOSw3NCw2Myw4YSw4ZSxhZCwzYywxZCxcDQogIDFkLGI0LGJmLGJjLGFmLDMxLDBhLDZhLGM1LDcxLDc0LDUxLDQ5LGU3LDcwLDgyLDdlLDFkLGMzLDQ5LGJhLGE2LDljLDllLDMyLFwNCiAgOTIsY2YsNmIsZDQsZjUsNDgsYjIsOGUsZTcsOTMsMjYsN2MsYWQsMzgsYWMsODMsMTgsOTYsY2IsMTcsZjgsNTUsZmIsMGQsOTYsXA0KICAyZSw4ZixjMywwYSxlNSxlZCw4YSxmMCw5Yiw3Yyw1ZCw4ZixiZSwxNCxkYiw2ZSw3ZSxmMywwZiwwYixlZiw2NSxmZiw0ZCw0ZCxcDQogIDE5LDE3LDcxLDlmLDZkLDI0LDE4LGQ3LDZiLDI3LDE1LDJiLDE1LGQzLDE0LDU3LGZiLDQ0LGRlLDM1LDhhLGViLDE0LGQzLDE1LFwNCiAgYjMsMTQsYjMsMTUsZDcsMmIsZTYsMmIsZmUsOTEsYmIsNzIsNzgsNWIsNjMsZDIsNDIsMGYsZWIsMzcsMmEsN2MsOTEsZGIsODEsXA0KICBjYywzNSxjYyxjMyxlZSxkMywxYSxmYixjNSw3Ziw5NCxjZiwwZSwwOCxlZiw2Miw3ZSwyZixiMSwzNSxmMyw1Niw4NSwyYSxhNixcDQogIDBiLDcyLDRiLDA2LDY3LGQ4LDYzLDRmLGZiLGZmLGUzLGNmLGU0LDZlLDIyLGU3LGZkLDA0LDdkLGIwLDZjLDNmLGVkLGIyLGE1LFwNCiAgMjEsNjIsMDcsY2IsNTksZGIsZTgsM2IsNDYsNTksMWEsMjgsN2YsMjcsMzEsYjMsNWYsZjUsN2EsMjUsN2EsZDcsYjAsZjYsYmQsXA0KICBlZSw1Miw4NixhNyxlMixmZSwwYiwwMixmZixmZixmZixmZiwwMCwwMCwwNSxmOSw0Myw0Ziw0ZCwzNQ0KIkNhY2hlZERldmljZVNldHRpbmdzVGltZXN0YW1wIj1oZXgoYik6MmEsYWUsNDYsNjMsMDAsMDAsMDAsMDANCg==";
    }
}

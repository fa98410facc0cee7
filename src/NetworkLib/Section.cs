/*
 * Holds a serializable memory section with a name, start position and length; the type's license
 * is checked once on first use, and each new instance gets a default name from a string-table
 * prefix plus a running number.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;
using SmartFrameWork;
using LicenseTypes;
using StringTable;
#pragma warning disable 1591

namespace NetworkLib
{
    [Serializable]
    [LicenseProvider(typeof(CodecLicenseProvider))]
    public class Section
    {

        /// <summary>
        /// Shared by all instances, so default names number 0, 1, 2 in creation order.
        /// </summary>
        private static int count = 0;

        static Section()
        {
            // If validation throws, the type fails to initialize and no Section can be created.
            LicenseManager.Validate(typeof(Section));
        }

        public Section()
        {

            // The suffix is the counter's value before the increment, so the first instance ends
            // in 0.
            this.Name = Strings.Get(832) + (count++).ToString();

        }

        /// <summary>
        /// Tên phân vùng bộ nhớ
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Vị trí bắt đầu
        /// </summary>
        public int Start
        {
            get;
            set;
        }

        /// <summary>
        /// Chiều Dài
        /// </summary>
        public int Length
        {
            get;
            set;
        }
    }
}

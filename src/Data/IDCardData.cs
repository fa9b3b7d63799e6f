/*
 * Holds the badge fields a scientist presents at the checkpoint and compares one card against
 * another field by field. Matches trims each string field and compares it ignoring case, compares
 * the photo colors by their RGB hex form, logs a warning for every field that differs, and returns
 * true only when all five agree.
 */
using UnityEngine;

namespace Project.Data
{
    /// <summary>
    /// Holds personal identity, license, and authorization details presented by a scientist at the checkpoint.
    /// </summary>
    [System.Serializable]
    public class IDCardData
    {
        [Header("Identity Fields")]
        [SerializeField] private string employeeName = "John Doe";
        [SerializeField] private string employeeId = "SEC-1042";
        [SerializeField] private string department = "Maintenance";
        [SerializeField] private string shiftDate = "Day 1";

        [Header("Visual Representation")]
        [SerializeField] private Color photoColorPlaceholder = Color.cyan;

        public string EmployeeName => employeeName;
        public string EmployeeId => employeeId;
        public string Department => department;
        public string ShiftDate => shiftDate;
        public Color PhotoColorPlaceholder => photoColorPlaceholder;

        /// <summary>
        /// Keeps the field-initializer defaults declared above.
        /// </summary>
        public IDCardData() { }

        public IDCardData(string name, string id, string dept, string date, Color photoColor)
        {
            employeeName = name;
            employeeId = id;
            department = dept;
            shiftDate = date;
            photoColorPlaceholder = photoColor;
        }

        /// <summary>
        /// Compares if two ID cards match for the security checkpoint verification.
        /// </summary>
        public bool Matches(IDCardData other)
        {
            // A null card never matches, and no warning is logged for it.
            if (other == null)
            {
                return false;
            }

            // The null-conditional Trim means a null field equals only another null field; for
            // example, " sec-1042 " and "SEC-1042" match after trimming and case-insensitive
            // comparison.
            bool nameMatch = string.Equals(employeeName?.Trim(), other.employeeName?.Trim(), System.StringComparison.OrdinalIgnoreCase);
            bool idMatch = string.Equals(employeeId?.Trim(), other.employeeId?.Trim(), System.StringComparison.OrdinalIgnoreCase);
            bool deptMatch = string.Equals(department?.Trim(), other.department?.Trim(), System.StringComparison.OrdinalIgnoreCase);
            bool dateMatch = string.Equals(shiftDate?.Trim(), other.shiftDate?.Trim(), System.StringComparison.OrdinalIgnoreCase);
            
            // Colors are compared as six-digit RGB hex strings, so alpha is ignored and each
            // channel is rounded to a byte. Two colors that differ only below that precision count
            // as equal.
            string expectedColorHex = ColorUtility.ToHtmlStringRGB(photoColorPlaceholder);
            string presentedColorHex = ColorUtility.ToHtmlStringRGB(other.photoColorPlaceholder);
            bool colorMatch = expectedColorHex == presentedColorHex;

            // All five checks are computed before any return, so every mismatching field gets its
            // own warning, not just the first one found.
            if (!nameMatch)
            {
                Debug.LogWarning($"[ID VERIFY FAIL] Name mismatch: Expected '{employeeName}', presented '{other.employeeName}'");
            }
            if (!idMatch)
            {
                Debug.LogWarning($"[ID VERIFY FAIL] ID mismatch: Expected '{employeeId}', presented '{other.employeeId}'");
            }
            if (!deptMatch)
            {
                Debug.LogWarning($"[ID VERIFY FAIL] Dept mismatch: Expected '{department}', presented '{other.department}'");
            }
            if (!dateMatch)
            {
                Debug.LogWarning($"[ID VERIFY FAIL] Date mismatch: Expected '{shiftDate}', presented '{other.shiftDate}'");
            }
            if (!colorMatch)
            {
                Debug.LogWarning($"[ID VERIFY FAIL] Photo Color mismatch: Expected #{expectedColorHex}, presented #{presentedColorHex}");
            }

            return nameMatch && idMatch && deptMatch && dateMatch && colorMatch;
        }
    }
}

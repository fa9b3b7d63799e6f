using System.Collections.Generic;
using UnityEngine;

namespace Project.Data
{
    /// <summary>
    /// Defines a single authorized personnel record in the facility database.
    /// </summary>
    [System.Serializable]
    public class PersonnelRecord
    {
        [Tooltip("Expected legitimate ID card data for this personnel.")]
        [SerializeField] private IDCardData expectedCardData;
        
        [TextArea(2, 3)]
        [Tooltip("Security notes or clearance level shown on the terminal.")]
        [SerializeField] private string securityNotes = "Standard facility clearance.";

        public IDCardData ExpectedCardData => expectedCardData;
        public string SecurityNotes => securityNotes;

        public PersonnelRecord() { }

        public PersonnelRecord(IDCardData cardData, string notes)
        {
            expectedCardData = cardData;
            securityNotes = notes;
        }
    }

    /// <summary>
    /// ScriptableObject representing the facility's authorized master roster of personnel for a specific shift.
    /// </summary>
    [CreateAssetMenu(fileName = "PersonnelDatabase_Day1", menuName = "Project/Data/Personnel Database")]
    public class PersonnelDatabaseSO : ScriptableObject
    {
        [Header("Authorized Roster")]
        [Tooltip("List of personnel authorized to enter during this shift.")]
        [SerializeField] private List<PersonnelRecord> authorizedPersonnel = new List<PersonnelRecord>();

        public IReadOnlyList<PersonnelRecord> AuthorizedPersonnel => authorizedPersonnel;

        /// <summary>
        /// Core security verification method. Scans the authorized roster to check if the presented card data is valid.
        /// </summary>
        /// <param name="presentedCard">The ID card data the scientist presented at the desk.</param>
        /// <param name="matchedRecord">Outputs the matched authorized record, if found.</param>
        /// <returns>True if the presented card matches an authorized personnel record exactly.</returns>
        public bool VerifyCard(IDCardData presentedCard, out PersonnelRecord matchedRecord)
        {
            matchedRecord = null;

            if (presentedCard == null)
            {
                return false;
            }

            // Find the record by unique ID first for early rejection
            matchedRecord = FindRecordById(presentedCard.EmployeeId);

            if (matchedRecord == null || matchedRecord.ExpectedCardData == null)
            {
                Debug.LogWarning($"[ID VERIFY FAIL] Database does not contain personnel with ID: '{presentedCard.EmployeeId}' ({presentedCard.EmployeeName}). Did you add them to PersonnelDatabase_Day1 asset?");
                return false;
            }

            return matchedRecord.ExpectedCardData.Matches(presentedCard);
        }

        /// <summary>
        /// Retrieves a personnel record by its unique ID string.
        /// </summary>
        public PersonnelRecord FindRecordById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            // Returns the first record with this ID; later duplicates are never reached.
            return authorizedPersonnel.Find(r =>
                r.ExpectedCardData != null && r.ExpectedCardData.EmployeeId == id);
        }

        /// <summary>
        /// Retrieves a personnel record by its full name string.
        /// </summary>
        public PersonnelRecord FindRecordByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Exact, case-sensitive name comparison; duplicate names return the first record.
            return authorizedPersonnel.Find(r =>
                r.ExpectedCardData != null && r.ExpectedCardData.EmployeeName == name);
        }
    }
}

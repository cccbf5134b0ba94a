/*
 * Implements ICompany with backing-field properties only and no constructor. A new instance
 * therefore starts with null strings, a null CounterList and the default CompanyType, and every
 * value has to be assigned by the caller before use.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    public class TempServerCompany : ICompany
    {

        #region ICompany 成员

        private string m_Category;
        public string Category
        {
            get
            {
                return m_Category;
            }
            set
            {
                m_Category = value;
            }
        }

        private string m_CompanyID;
        public string CompanyID
        {
            get
            {
                return m_CompanyID;
            }
            set
            {
                m_CompanyID = value;
            }
        }

        private string m_CompanyName;
        public string CompanyName
        {
            get
            {
                return m_CompanyName;
            }
            set
            {
                m_CompanyName = value;
            }
        }

        /// <summary>
        /// Unlike in the other companies, nothing creates this list, so code that indexes or
        /// enumerates CounterList on a new instance hits null.
        /// </summary>
        private List<Counter> m_CounterList;
        /// <summary>
        /// The setter stores whatever list is passed, including null, without copying it.
        /// </summary>
        public List<Counter> CounterList
        {
            get
            {
                return m_CounterList;
            }
            set
            {
                m_CounterList = value;
            }
        }

        private string m_AppID;
        public string AppID
        {
            get
            {
                return m_AppID;
            }
            set
            {
                m_AppID = value;
            }
        }

        private CompanyType m_CompanyType;
        public CompanyType CompanyType
        {
            get
            {
                return m_CompanyType;
            }
            set
            {
                m_CompanyType = value;
            }
        }
        #endregion
    }
}

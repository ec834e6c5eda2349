/*
 * Holds the login state for the report services. It lists dossier names and checks credentials
 * through the data access object. On success it keeps the dossier name, that dossier's connection
 * string and the user name.
 */
using SOLRELIO.DFReportsCore.DAL;
using System;

namespace SOLRELIO.DFReportsCore
{
    public class DfrContext : IDfrContext
    {
        #region Properties

        public bool IsAuthenticated { get; private set; } = false;

        public string RegName { get; private set; } = String.Empty;

        public string ConnectionString { get; private set; } = String.Empty;

        public string UserName { get; private set; } = String.Empty;

        #endregion

        #region Fields

        private readonly DaoContext _contextDao;

        #endregion

        #region Constructor

        public DfrContext()
        {
            FileHelper.ClearTempFiles();
            _contextDao = new DaoContext();
        }

        #endregion 

        #region Methods

        public string[] GetDossiersRegNames()
        {
            return _contextDao.GetDossierRegNames();
        }

        public bool Login(string dossierRegName, string userName, string password)
        {
            // On failure only IsAuthenticated changes, so RegName, ConnectionString and UserName
            // keep any values from an earlier successful login.
            IsAuthenticated = _contextDao.Login(dossierRegName, userName, password);

            if (IsAuthenticated)
            {
                RegName = dossierRegName;
                ConnectionString = _contextDao.GetConnectionString(dossierRegName);
                UserName = userName;
                IsAuthenticated = true;
            }

            return IsAuthenticated;
        }
       
        #endregion
    }
}

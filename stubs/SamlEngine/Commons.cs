// Stand-in for the commons part of the SAML library that the site imports: a small catalogue of
// citizen attributes and the descriptions of the error codes that this stand-in's engine sets.
using System.Collections.Generic;

namespace eu.stork.peps.auth.commons
{
    public class CitizenAttributes
    {
        public static readonly CitizenAttributes Instance = new CitizenAttributes();

        // id, short name (the SAML attribute's Name), description
        private static readonly string[][] catalogue =
        {
            new[] { "1", "eIdentifier", "Identificador eletrónico" },
            new[] { "2", "givenName", "Nome próprio" },
            new[] { "3", "surname", "Apelido" },
            new[] { "4", "dateOfBirth", "Data de nascimento" },
            new[] { "5", "eMail", "Correio eletrónico" },
            new[] { "6", "canonicalResidenceAddress", "Morada" },
        };

        public List<int> GetIds()
        {
            List<int> ids = new List<int>();
            foreach (string[] a in catalogue) ids.Add(int.Parse(a[0]));
            return ids;
        }

        public string GetDescription(int id) { return Find(id)[2]; }

        public string GetFriendlyName(int id) { return Find(id)[1]; }

        /// <summary>The id of the attribute with this short name, or -1.</summary>
        internal int GetId(string name)
        {
            foreach (string[] a in catalogue)
                if (a[1] == name) return int.Parse(a[0]);
            return -1;
        }

        private static string[] Find(int id)
        {
            foreach (string[] a in catalogue)
                if (a[0] == id.ToString()) return a;
            throw new KeyNotFoundException("Unknown citizen attribute: " + id);
        }
    }

    public static class SAMLConstants
    {
        public static class ErrorCodes
        {
            public const int NotSAMLResponse = 1;

            public static string GetErrorDescription(int code)
            {
                return code == NotSAMLResponse ? "O documento recebido não é uma resposta SAML." : "Erro desconhecido (" + code + ").";
            }
        }
    }
}

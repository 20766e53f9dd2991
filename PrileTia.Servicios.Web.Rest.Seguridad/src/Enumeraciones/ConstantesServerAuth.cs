/*
 * String keys shared by the auth server code. RefreshTokenProvider reads the user name and app
 * client from the OWIN context with CONST_OWIN_USER_NAME and CONST_OWIN_APP_CLIENT, and stores the
 * received ticket there under AUTH_OWIN_TK_TOKEN_BD.
 */
namespace PrileTia.Servicios.Web.Rest.Seguridad.Enumeraciones
{
    public class ConstantesServerAuth
    {

        public const string AUTH_OWIN_TK_TOKEN_BD = "ticket_code_bd";
        public const string CONST_OWIN_USER_OBJECT = "userNameObject";
        public const string CONST_OWIN_USER_NAME = "userName";
        public const string CONST_OWIN_APP_CLIENT = "appClient";
        public const string CONST_OWIN_USER_WS_CLIENT = "_user_ws_soat";
        public const string CONST_OWIN_GRANT_TYPE = "grantType";

        /// <summary>
        /// Writers and readers match these values only as plain strings, so changing a value
        /// changes what every reader using the constant looks up.
        /// </summary>
        public const string CONST_CLAIM_APP_CLIENT = "_claim_clientId_";
        public const string CONST_CLAIM_STATE_CODE = "_claim_state_code_";
        public const string CONST_CLAIM_USER_NAME_FLOW_PASS = "_claim_user_name_pas";
        public const string CONST_CLAIM_USER_NAME = "_claim_user_name";
        public const string CONST_CLAIM_COD_AGENTE = "_claim_cod_agente_";
        public const string CONST_CLAIM_COD_PTOVTA = "_claim_cod_ptovta_";
        public const string CONST_CLAIM_METODO = "_claim_metodo_";
        public const string CONST_CLAIM_SN_VALIDA = "_claim_metodo_";
        public const string CONST_OWIN_COD_AGENTE = "_owin_cod_agente_";
        public const string CONST_OWIN_COD_PTOVTA = "_owin_cod_ptovta_";
        public const string CONST_OWIN_METODO = "_owin_metodo_";
        public const string CONST_OWIN_STATE_CODE = "state_code";
    }
}

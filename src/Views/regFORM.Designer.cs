namespace ActiveReports_Designer.Views
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Resources;
    using System.Collections.Generic;
    using Microsoft.Win32;
    using System.Drawing;

    using ActiveReports_Common;

    public class regFORM : Form
    {
        const string AR_REGISTRY_RECENTFILE_1 = "RECENTFILE-1";
        const string AR_REGISTRY_RECENTFILE_2 = "RECENTFILE-2";
        const string AR_REGISTRY_RECENTFILE_3 = "RECENTFILE-3";
        const string AR_REGISTRY_RECENTFILE_4 = "RECENTFILE-4";
        const string AR_REGISTRY_RECENTFILE_5 = "RECENTFILE-5";
        const string AR_REGISTRY_RECOVERY_STATUS = "RECOVERY-STATUS";
        const string AR_REGISTRY_RECOVERY_RPX = "RECOVERY-RPX";
        const string AR_REGISTRY_RECOVERY_TMP = "RECOVERY-TMP";

        string AR_REGISTRY_KEY = DorririaFolders.DorririaReportRegistryKey;

        public Classes.RegDATA m_data = new Classes.RegDATA();
        RegistryUtilities m_util = new RegistryUtilities();

        bool validate_reg(string akey)
        {
            string AR_RK = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(AR_RK);
            string regVal = null;
            bool retval = true;
            try
            {
                regVal = myKey.GetValue(akey).ToString();
            }
            catch (Exception e)
            {
                retval = false;
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }

            if (regVal == null)
            {
                retval = false;
            }

            return retval;
        }

        bool get_reg_b(string akey)
        {
            string AR_RK = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(AR_RK);
            string regVal = null;
            try
            {
                regVal = myKey.GetValue(akey).ToString();
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            return (regVal == null ? false : regVal.Equals("1"));
        }
        float get_reg_f(string akey)
        {
            string A_R_K = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(A_R_K);
            string regVal = null;
            try
            {
                regVal = myKey.GetValue(akey).ToString();
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            if (regVal != null)
            {
                return (float.Parse(regVal));
            }
            return (1.0f);
        }
        int get_reg_i(string akey)
        {
            string AR_RK = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(AR_RK);
            string regVal = null;
            try
            {
                regVal = myKey.GetValue(akey).ToString();
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            if (regVal != null)
            {
                var retval = int.Parse(regVal);
                if (retval >= 0)
                {
                    return retval;
                }
            }
            return -1;
        }
        string get_reg_s(string vkey)
        {
            string AR_RK = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(AR_RK);
            string retval = null;
            try
            {
                retval = myKey.GetValue(vkey).ToString();
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            return (retval);
        }

        bool set_reg_b(string akey, bool active)
        {
            string AR_RK = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(AR_RK);
            string vvalue = active ? "1" : "0";
            bool retval = true;
            try
            {
                myKey.SetValue(akey, vvalue);
            }
            catch (Exception e)
            {
                retval = false;
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            return retval;
        }
        bool set_reg_f(string akey, float value)
        {
            string AR_RK = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(AR_RK);
            string vvalue = value.ToString();
            bool retval = true;
            try
            {
                myKey.SetValue(akey, vvalue);
            }
            catch (Exception e)
            {
                retval = false;
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            return (retval);
        }
        bool set_reg_i(string akey, int value)
        {
            string A_R_K = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(A_R_K);
            string vvalue = value.ToString();
            bool retval = true;
            try
            {
                myKey.SetValue(akey, vvalue);
            }
            catch (Exception e)
            {
                retval = false;
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            return (retval);
        }
        bool set_reg_s(string vkey, string value)
        {
            string AR_RK = AR_REGISTRY_KEY;
            var myKey = Registry.CurrentUser.CreateSubKey(AR_RK);
            string vvalue = value;
            bool retval = true;
            try
            {
                myKey.SetValue(vkey, vvalue);
            }
            catch (Exception e)
            {
                retval = false;
            }
            finally
            {
                if (myKey != null)
                {
                    myKey.Close();
                }
            }
            return (retval);
        }

        public string GetReportsDirectory()
        {
            return m_util.GetReportsDirectory();
        }

        public string GetLastPath()
        {
            return m_util.GetLastPath();
        }

        public bool SetLastPath(string value)
        {
            return m_util.SetLastPath(value);
        }

        void init_data()
        {
            for (int i = 0; i < 6; i++)
            {
                m_data.rf[i] = i.ToString();
            }
            m_data.rf[1] = GetReportsDirectory() + "\\T.RPX";
            var tmp_f_name = m_util.TempName("DTEMP",
                ".RPX");

            m_data.rd.rpxName = "t.rpx";
            m_data.rd.tmpName = tmp_f_name;
            m_data.rd.status = 0;
        }

        public void read_data()
        {
            init_data();

            if (validate_reg(AR_REGISTRY_RECOVERY_STATUS))
            {
                m_data.rd.status = get_reg_i(AR_REGISTRY_RECOVERY_STATUS);
            }
            if (validate_reg(AR_REGISTRY_RECOVERY_RPX))
            {
                m_data.rd.rpxName = get_reg_s(AR_REGISTRY_RECOVERY_RPX);
            }
            if (validate_reg(AR_REGISTRY_RECOVERY_TMP))
            {
                m_data.rd.tmpName = get_reg_s(AR_REGISTRY_RECOVERY_TMP);
            }

            {
                if (validate_reg(AR_REGISTRY_RECENTFILE_1))
                {
                    m_data.rf[1] = get_reg_s(AR_REGISTRY_RECENTFILE_1);
                }
                if (validate_reg(AR_REGISTRY_RECENTFILE_2))
                {
                    m_data.rf[2] = get_reg_s(AR_REGISTRY_RECENTFILE_2);
                }
                if (validate_reg(AR_REGISTRY_RECENTFILE_3))
                {
                    m_data.rf[3] = get_reg_s(AR_REGISTRY_RECENTFILE_3);
                }
                if (validate_reg(AR_REGISTRY_RECENTFILE_4))
                {
                    m_data.rf[4] = get_reg_s(AR_REGISTRY_RECENTFILE_4);
                }
                if (validate_reg(AR_REGISTRY_RECENTFILE_5))
                {
                    m_data.rf[5] = get_reg_s(AR_REGISTRY_RECENTFILE_5);
                }
            }
        }

        public void write_data()
        {
            set_reg_i(AR_REGISTRY_RECOVERY_STATUS, m_data.rd.status);
            set_reg_s(AR_REGISTRY_RECOVERY_RPX, m_data.rd.rpxName);
            set_reg_s(AR_REGISTRY_RECOVERY_TMP, m_data.rd.tmpName);

            {
                set_reg_s(AR_REGISTRY_RECENTFILE_1, m_data.rf[1]);
                set_reg_s(AR_REGISTRY_RECENTFILE_2, m_data.rf[2]);
                set_reg_s(AR_REGISTRY_RECENTFILE_3, m_data.rf[3]);
                set_reg_s(AR_REGISTRY_RECENTFILE_4, m_data.rf[4]);
                set_reg_s(AR_REGISTRY_RECENTFILE_5, m_data.rf[5]);
            }
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(regFORM));
            this.SuspendLayout();
            // 
            // regFORM
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Font = null;
            this.Icon = null;
            this.Name = "regFORM";
            this.ResumeLayout(false);
        }
    }
}

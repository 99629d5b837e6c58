/*
 * A keyboard input binding whose command is a SiCWeakCommand built from the given command and
 * gesture. IsAlive and CompareCommand forward to that wrapper, and both return false if Command
 * has since been set to some other ICommand.
 */
using FenraNo.Commands;
namespace FenraNo.Bindings
{
    public class SiCWeakInputBinding : System.Windows.Input.InputBinding
    {
        public SiCWeakInputBinding(System.Windows.Input.ICommand command, SiCKeyGesture gesture) : base(new SiCWeakCommand(command, gesture), gesture)
        {
        }

        /// <summary>
        /// 判断Command的宿主窗口是否还错在或者未被销毁
        /// </summary>
        /// <returns></returns>
        public bool IsAlive()
        {
            bool ret = false;
            SiCWeakCommand weekCommand = this.Command as SiCWeakCommand;
            if (weekCommand != null)
            {
                ret = weekCommand.IsAlive();
            }
            return ret;
        }

        public bool CompareCommand(System.Windows.Input.ICommand command)
        {
            bool ret = false;
            SiCWeakCommand weekCommand = this.Command as SiCWeakCommand;
            if (weekCommand != null)
            {
                ret = weekCommand.CompareCommand(command);
            }
            return ret;
        }
    }
}

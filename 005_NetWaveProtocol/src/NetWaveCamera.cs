namespace NetWaveProtocol
{
    public class NetWaveCamera
    {
        public void SetResolution(int code)
        {
        }
    }
}

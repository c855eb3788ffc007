/*
 * Links two sockets once both agree, storing them as S1 and S2 and registering itself with each;
 * disconnect detaches it from both.
 */
using UnityEngine;

[System.Serializable]
public class LEConnector {
    public LESocket S1;
    public LESocket S2;
    public LEConnector() { }

    public bool connect(LESocket _S1, LESocket _S2) {
        // Both checks run before any field is set, so a refusal leaves the connector untouched.
        if(!_S1.canConnect(_S2))
            return false;
        if(!_S2.canConnect(_S1))
            return false;

        S1 = _S1;
        S2 = _S2;

        S1.connect(this);
        S2.connect(this);
        return true;
    }


    public void disconnect() {
        disconnectSocket(S1);
        disconnectSocket(S2);
    }

    public void disconnectSocket(LESocket sk) {
        if(sk != null) {
            sk.disconnect(this);
            sk = null;
        }
    }
}

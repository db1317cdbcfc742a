/*
 * Title state hooks that do no work; both finish on their first step.
 */
using System.Collections;

public class TitlePrePost : GameMgrPrePostMonoBehaviour {
    public override IEnumerator PreProcess() {
        yield break;
    }

    public override IEnumerator PostProcess() {
        yield break;
    }
}

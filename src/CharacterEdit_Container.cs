using UnityEngine;

public class CharacterEdit_Container : PageContainerBehaviour {
    public static CharacterEdit_Container instanse;
    private void Awake() {
        // The first instance to wake keeps the shared slot; later copies are removed.
        if (instanse == null) {
            instanse = this;
        } else {
            Destroy(this.gameObject);
            return;
        }       
        // Destroy only takes effect after this frame's updates, so a duplicate returns above
        // before reaching these registrations.
        TALDAREN.SingletonMonoBehaviour<CharacterEditController>.instance.SetCharacterEditPrefab(this.gameObject);
        TALDAREN.SingletonMonoBehaviour<CharacterEditController>.instance.pageContainer = this.gameObject;
    }
    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }
}

public class AnimationSetTrigger : AnimationSetParameter<bool> {
}

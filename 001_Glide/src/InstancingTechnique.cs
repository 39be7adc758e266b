namespace Glide {
    // describes the technique used to draw instanced models
    public enum InstancingTechnique { VFetchInstancing };
}

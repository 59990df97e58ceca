#version 120
// Shows an FBO's colour texture on the quad.
uniform sampler2D fbo;

void main()
{
    gl_FragColor = texture2D(fbo, gl_TexCoord[0].xy);
}
